using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One pooled head label: name, force and VIP icons, guild and merit lines, title icon and speech bubble, stacked above the name.
/// </summary>
public class HeadTexInfo : MonoBehaviour
{
    const float LineHeight = 24f;
    const float IconWidth = 28f;

    public string SaveName;
    /// <summary>The object the label follows; null while the slot is free (set at run time only).</summary>
    [System.NonSerialized]
    public Transform mOwner;
    public string mName;
    public uint clanid;
    public bool OnlyNameMode;
    public List<string> ownedtitles = new List<string>();
    public bool HasForce;
    public bool HasVipIcon;
    public bool HasVipLevel;
    public bool HasSchool;
    public string mSchool;
    public bool haswuxun;
    public string mwuxun;
    public int TitleNum;
    public uint disableTalkTimer;

    public UILabel mLabelName;
    public UISprite mForceIcon;
    public UISprite mVipIcon;
    public UISprite mVipLevel;
    public UILabel mLabelSchool;
    public UILabel mLabelWuxun;
    public UISprite mTitleIcon;
    public UILabel mLableSpeak;
    public UISprite mSpriteSpeak;

    List<UISprite> _titleIcons;

    public List<UISprite> mTitleIcons
    {
        get { return _titleIcons ?? (_titleIcons = new List<UISprite> { mTitleIcon }); }
    }

    /// <summary>The object that moves with the owner: the label itself.</summary>
    public GameObject mSubObj
    {
        get { return gameObject; }
    }

    public Transform mSubObjTransform
    {
        get { return transform; }
    }

    public void Show(bool show)
    {
        gameObject.SetActive(show);
    }

    /// <summary>The guild line starts after the force icon when one is shown.</summary>
    public void SetSchoolPosition(bool afterIcon)
    {
        Vector3 pos = mLabelSchool.transform.localPosition;
        mLabelSchool.transform.localPosition = new Vector3(afterIcon ? IconWidth : 0f, pos.y, pos.z);
    }

    /// <summary>Stacks the shown lines upwards from the name: guild, merit, then the title.</summary>
    public void UpdateAnchors()
    {
        float y = LineHeight;
        foreach (Component part in new Component[] { mLabelSchool, mLabelWuxun })
        {
            Behaviour line = (Behaviour)part;
            if (line.enabled)
            {
                Vector3 pos = part.transform.localPosition;
                part.transform.localPosition = new Vector3(pos.x, y, pos.z);
                y += LineHeight;
            }
        }
        foreach (UISprite icon in mTitleIcons)
        {
            icon.transform.localPosition = new Vector3(0f, y, 0f);
        }
        mSpriteSpeak.transform.localPosition = new Vector3(0f, y + LineHeight, 0f);
    }

    /// <summary>Name only hides the icons and lines; the full mode shows again those the label has.</summary>
    public void HeadInfoShowModeChange(bool onlyName)
    {
        OnlyNameMode = onlyName;
        mForceIcon.enabled = !onlyName && HasForce;
        mVipIcon.enabled = !onlyName && HasVipIcon;
        mVipLevel.enabled = !onlyName && HasVipLevel;
        mLabelSchool.enabled = !onlyName && HasSchool;
        mLabelWuxun.enabled = !onlyName && haswuxun;
        for (int i = 0; i < mTitleIcons.Count; i++)
        {
            mTitleIcons[i].enabled = !onlyName && i < TitleNum;
        }
        UpdateAnchors();
    }
}

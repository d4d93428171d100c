/*
 * Shows one clan task row and reports it to the clan task panel when its toggle is on. InitData
 * sets the star count from the goal quality, the description and a status sprite chosen by accept,
 * commit and complete. It then calls UpdateBtn, so a row that is already selected pushes its task
 * data to GUIManager.ClanPanel._clanTask. OnClickTask does the same for the toggle that raised the
 * current NGUI event.
 */
using UnityEngine;

[RequireComponent(typeof(UIToggle))]
public class template_clan_task : MonoBehaviour
{
	public GameObject stars;

	public UISprite state;

	public UILabel _desc;

	private Cross.Variant taskData;

	public void InitData(Cross.Variant data)
	{
		if (data != null)
		{
			taskData = data;
			if (data.ContainsKey("playRmisInfo"))
			{
				Cross.Variant appgoal = data["playRmisInfo"]["appgoal"];
				int qual;
				if (appgoal != null)
				{
					qual = (int)appgoal["qual"];
					SetStar(qual);
				}
				_desc.text = "[00ff00]" + (string)data["misinfo"]["str"];
				// Commit wins over complete, and an accepted but unfinished task shows the third
				// sprite; unaccepted tasks hide the sprite.
				if (data["accept"]._bool)
				{
					state.gameObject.SetActive(true);
					if (data["commit"]._bool)
					{
						state.spriteName = "已完成";
						_desc.text = "[5bff2f]" + (string)data["misinfo"]["str"];
					}
					else if ((bool)data["complete"])
					{
						state.spriteName = "可领取";
						_desc.text = "[5bff2f]" + (string)data["misinfo"]["str"];
					}
					else
					{
						state.spriteName = "已接受";
					}
				}
				else
				{
					state.gameObject.SetActive(false);
				}
			}
		}
		// Runs even for null data, using whatever taskData was stored before.
		UpdateBtn();
	}

	public void UpdateDesc(Cross.Variant data)
	{
		if (data != null && data.ContainsKey("playRmisInfo"))
		{
			_desc.text = "[00ff00]" + (string)data["misinfo"]["str"];
			if (data["accept"]._bool)
			{
				if (data["commit"]._bool)
				{
					_desc.text = "[00ff00]" + (string)data["misinfo"]["str"];
				}
				else if ((bool)data["complete"])
				{
					_desc.text = "[00ff00]" + (string)data["misinfo"]["str"];
				}
			}
		}
	}

	public void UpdateBtn()
	{
		if (gameObject.GetComponent<UIToggle>().value)
		{
			GUIManager.ClanPanel._clanTask.OnClick(taskData);
			GameManager.audioManager.PlayPersistSoundWithName("jm_ty_1", "jm_ty_1", false, true);
		}
	}

	public void OnClickTask()
	{
		if (UIToggle.current.value)
		{
			GUIManager.ClanPanel._clanTask.OnClick(taskData);
			GameManager.audioManager.PlayPersistSoundWithName("jm_ty_1", "jm_ty_1", false, true);
		}
	}

	private void SetStar(int qual)
	{
		UISprite[] starSprites = stars.GetComponentsInChildren<UISprite>(true);
		// Expects at least five sprites under stars, counting inactive ones; qual 3 fills indices
		// 0 to 2 and empties 3 and 4.
		for (int i = 0; i < 5; i++)
		{
			if (i <= qual - 1)
			{
				starSprites[i].spriteName = "星星1";
			}
			else
			{
				starSprites[i].spriteName = "星星1空";
			}
		}
	}
}

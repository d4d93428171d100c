using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The small map: where each character is.
/// </summary>
public class MiniMap : MonoBehaviour
{
    public static MiniMap instance;

    public readonly Dictionary<int, Vector3> positions = new Dictionary<int, Vector3>();

    void Awake()
    {
        instance = this;
    }

    public void UpdatePos(int iid, ObjectType type, Vector3 pos)
    {
        positions[iid] = pos;
    }
}

/// <summary>
/// The system settings panel: its switches.
/// </summary>
public class pad_system : PadBase
{
    /// <summary>Hides the pets' speech.</summary>
    public static bool animal;
}

/// <summary>
/// Uses the player's skills: the anger skill is made ready when the realm opens.
/// </summary>
public class PlayerSkillUseController : MonoBehaviour
{
    public static PlayerSkillUseController Instance;

    public bool angrySkillReady;

    void Awake()
    {
        Instance = this;
    }

    public void InitialAngrySkill()
    {
        angrySkillReady = true;
    }
}

/// <summary>
/// A grid that lays out its children again when repositionNow is set.
/// </summary>
public class UIGridAuto : UIGrid
{
}

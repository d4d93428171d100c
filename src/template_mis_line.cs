using UnityEngine;

/// <summary>
/// A quest line of the task panel (made by template_mis): shows its quest's name; turning its toggle on
/// picks it, showing a daily group (rmistype 1 the role's, 2 the other) or the quest's goal and rewards.
/// </summary>
[RequireComponent(typeof(UIToggle))]
public class template_mis_line : MonoBehaviour
{
    public UILabel desc;

    public Cross.Variant misData;

    void Awake()
    {
        UIToggle toggle = GetComponent<UIToggle>();
        // A copy of a line already carries the handler of the line it was copied from.
        if (toggle.onChange.Count == 0)
        {
            EventDelegate.Add(toggle.onChange, OnSelect);
        }
    }

    /// <summary>Shows the quest's name.</summary>
    public void UpdateMis()
    {
        desc.text = LoadConfigManager.svrMissionConfig.getMisName(misData["misid"]._uint);
    }

    void OnSelect()
    {
        if (!UIToggle.current.value)
        {
            return;
        }
        TaskPanel panel = GUIManager.TaskPanel;
        if (misData.ContainsKey("rmistype"))
        {
            if (misData["rmistype"]._int == 1)
            {
                panel.onOpenRmis();
            }
            else
            {
                panel.onOpenRjRmis();
            }
            return;
        }
        panel.misId = misData["misid"]._uint;
        panel.SetAwardData(panel.misId);
    }
}

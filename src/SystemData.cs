using Cross;

/// <summary>
/// The player's system settings: the defaults of the auto play and what the auto pick takes.
/// </summary>
public class SystemData
{
    /// <summary>The auto play settings: autopick (pick up drops when idle), pick_gold and pick_item (what it takes).</summary>
    public Variant _defaultData = APP.createGroup("autopick", true, "pick_gold", true, "pick_item", true);

    /// <summary>Takes a gold drop when pick_gold is on and an item drop when pick_item is on.</summary>
    public bool pickItemFilter(dropItem item)
    {
        return item.gold != null ? _defaultData["pick_gold"]._bool : _defaultData["pick_item"]._bool;
    }
}

/*
 * Holds get_aucp_info, which returns null for every meriid and aucpid.
 */
using UnityEngine;
using Cross;

public class AcuPointData
{
    public AcuPointData() { }

    public Variant get_aucp_info(int meriid,int aucpid)
    {
        return null;
    }
}

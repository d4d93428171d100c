/*
 * Fills one quest section: UpdateMis clears lineParent and shows one template_mis_line for each
 * entry whose type matches, and daily sections skip entries without "rmistype". A nonzero rmistype
 * switches on the matching line after a delay and switches other lines off. At the end,
 * TaskPanel's right or info area is shown depending on whether any line exists.
 */
using UnityEngine;
using System.Collections.Generic;
public class template_mis : MonoBehaviour
{
    public GameObject template_line;

    public GameObject lineParent;

    public UILabel name;

    public void UpdateMis(List<Cross.Variant> data,int type,int rmistype=0)
    {
        NGUITools.DestroyChildren(lineParent.transform);

        // Lines found here are reused by data index i; when none is found at that index, a new one
        // is instantiated.
        template_mis_line[] misLines = lineParent.GetComponentsInChildren<template_mis_line>(true);

        for (int i = 0; i < data.Count; ++i)
        {

            Cross.Variant d = data[i];

            if (!d.ContainsKey("rmistype") && type == (int)MissionTrackType.mistype_daily)
                continue;

            if (!d.ContainsKey("type"))
                continue;

            if (type == d["type"]._int)
            {
                template_mis_line tml = null;
                if (i < misLines.Length)
                {
                    tml = misLines[i];
                    tml.gameObject.SetActive(true);
                    tml.misData = d;
                    tml.UpdateMis();
                }
                else
                {
                    GameObject g = GameObject.Instantiate(template_line);


                    g.transform.parent = lineParent.transform;
                    g.transform.localScale = Vector3.one;
                    tml = g.GetComponent<template_mis_line>();
                    g.SetActive(true);
                    tml.misData = d;
                    tml.UpdateMis();
                }

                if (rmistype > 0)
                {
                    if (tml.misData.ContainsKey("rmistype"))
                    {
                        if ((int)tml.misData["rmistype"] == rmistype)
                        {

                            // Switching on is delayed 500 ms, while non-matching lines are
                            // switched off at once.
                            APP.Instance.timer.doOnce(500, () =>
                            {
                                tml.GetComponent<UIToggle>().value = true;
                            }
                            , true);
                        }
                        else
                        {
                            tml.GetComponent<UIToggle>().value = false;
                        }
                    }
                    else {
                        tml.GetComponent<UIToggle>().value = false;
                    }

                }
            }
        }

        // When no line is found, the right area is hidden and the info area is shown.
        if (lineParent.GetComponentInChildren<template_mis_line>() == null)
        {
            GUIManager.TaskPanel.right.SetActive(false);
            GUIManager.TaskPanel.info.SetActive(true);
        }
        else { 
            GUIManager.TaskPanel.right.SetActive(true);
            GUIManager.TaskPanel.info.SetActive(false);
        }
    }
}

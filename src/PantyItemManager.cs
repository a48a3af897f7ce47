/*
 * Refreshes one building's collection screen: UpdatePantyItems looks up each slot's data by name,
 * initialises the slot and tints it full colour if unlocked or grey if not, counting the unlocked
 * ones for the unlocked property.
 */
using System.Collections.Generic;
using UnityEngine;

public class PantyItemManager : MonoBehaviour
{
    [SerializeField] int buildingIndex;
    [SerializeField] List<GameObject> pantyItemList;

    int unlockCount;

    /// <summary>
    /// Counts every slot, including those skipped for missing data.
    /// </summary>
    public int max
    {
        get { return pantyItemList.Count; }
    }

    public int unlocked
    {
        get { return unlockCount; }
    }

    public void UpdatePantyItems()
    {
        unlockCount = 0;

        for (int i = 0; i < pantyItemList.Count; i++)
        {
            // Example: buildingIndex 1 and slot 3 give panty_1_3; a slot with no item or stats
            // data is skipped, keeps its previous tint and is not counted.
            string name = "panty_" + buildingIndex + "_" + i;

            PantyItem item = DataManager.Instance.getPantyData(name);
            PantyStats stats = DataManager.Instance.getPantyStatsData(name);

            if (item != null && stats != null)
            {
                pantyItemList[i].GetComponent<PantyItemScript>().Initialize(item, stats);

                if (DataManager.Instance.checkIfPantyUnlocked(name))
                {
                    pantyItemList[i].GetComponent<UnityEngine.UI.Image>().color = new Color(1, 1, 1);
                    unlockCount++;
                }
                else
                {
                    pantyItemList[i].GetComponent<UnityEngine.UI.Image>().color = new Color(0.5f, 0.5f, 0.5f);
                }
            }
        }
    }

    public void SnapToTarget(int p_index)
    {
        GetComponent<ScrollSnap>().SnapToTarget(p_index);
    }

    public void ShowPantyItem(int p_index)
    {
        pantyItemList[p_index].GetComponent<PantyItemScript>().checkIfUnlocked();
    }
}

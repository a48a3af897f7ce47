/*
 * Coordinates the three menu buildings through a static Instance set in Awake. Initialize loads
 * each Building's data and stats from DataManager under the key "building_" plus its list index.
 * The other methods play open, outline and roof effects by index. The serialized lists are indexed
 * in parallel, so entry i in each list must belong to the same building. Initialize needs
 * DataManager.Instance to exist when it runs.
 */
using System.Collections.Generic;
using UnityEngine;

public class BuildingManager : MonoBehaviour
{
    public enum BUILDING_TYPE
    {
        East1501,
        PeachApartelles,
        MiCasa
    }
    /// <summary>
    /// This is the number of outline animators that pulseBuildingAnim visits, so
    /// outlineAnimatorList needs at least this many entries.
    /// </summary>
    private const int MAX_BUILDING = 3;

    public static BuildingManager Instance;

    [SerializeField] private List<Building> buildingList;
    [SerializeField] private List<GameObject> roofList;
    [SerializeField] private List<GameObject> extraFloorList;
    [SerializeField] private List<Animator> animatorList;
    [SerializeField] private List<Animator> outlineAnimatorList;
    [SerializeField] private List<GameObject> outlineObjectList;

    private List<Resident.TYPE[]> buildingRes = new List<Resident.TYPE[]>();
    private Resident.TYPE[] currentResList;
    public List<Resident.TYPE[]> residentList { get { return buildingRes; } }
    public Resident.TYPE[] currentList { get { return currentResList; } }

    private void Awake()
    {
        Instance = this;
    }

    public void Initialize()
    {
        // Index 0 gives the key "building_0". pulseBuildingAnim uses the same key for its lock
        // check, so both depend on the list order.
        for (int i = 0; i < buildingList.Count; ++i)
        {
            string buildingKey = "building_" + i;
            var buildingData = DataManager.Instance.getBuildingData(buildingKey);
            var buildingStats = DataManager.Instance.getStatsData(buildingKey);

            buildingList[i].Initialize(buildingData, buildingStats);
        }
    }

    public void Show()
    {
        gameObject.SetActive(true);
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }

    public void unlockBuilding(int index)
    {
        buildingList[index].unlock();
    }

    public void openBuildingAnim(int p_index)
    {
        Animator buildingAnimator = animatorList[p_index];
        // The state name is built from the index, for example "building_open_1", so each
        // building's animator needs a state with its own number.
        buildingAnimator.Play("building_open_" + p_index);
    }

    /// <summary>
    /// Pulses one building's outline and sets every other outline to idle; a null index sets all of
    /// them to idle. A pulse already playing is left alone, so calling this repeatedly does not
    /// restart it, and a locked building is simply not pulsed. Example: index 1 plays
    /// outline_idle_0, then outline_pulse_1 if building_1 is unlocked, then outline_idle_2.
    /// </summary>
    public void pulseBuildingAnim(int? p_index)
    {
        if (p_index != null)
        {
            for (int i = 0; i < MAX_BUILDING; ++i)
            {
                Animator outlineAnimator = outlineAnimatorList[i];
                if (i == p_index)
                {
                    if (!outlineAnimator.GetCurrentAnimatorStateInfo(0).IsName("outline_pulse_" + i))
                    {
                        string buildingKey = "building_" + p_index;
                        if (!DataManager.Instance.checkIfBuildingLocked(buildingKey))
                        {
                            outlineAnimator.Play("outline_pulse_" + i);
                        }
                    }
                }
                else
                {
                    outlineAnimator.Play("outline_idle_" + i);
                }
            }
        }
        else
        {
            for (int i = 0; i < MAX_BUILDING; ++i)
            {
                Animator outlineAnimator = outlineAnimatorList[i];
                outlineAnimator.Play("outline_idle_" + i);
            }
        }
    }

    /// <summary>
    /// Passing true hides the roof and shows the extra floor of that building; passing false
    /// restores the roof and hides the floor.
    /// </summary>
    public void toggleRoof(int p_index, bool p_toggle)
    {
        if (p_toggle)
        {
            roofList[p_index].SetActive(false);
            extraFloorList[p_index].SetActive(true);
        }
        else
        {
            roofList[p_index].SetActive(true);
            extraFloorList[p_index].SetActive(false);
        }
    }
}

/*
 * Represents one building in the menu: it holds the name, lock flag and high score copied from
 * data, and turns taps into either selecting the building or opening a popup about it while
 * locked. Both tap handlers act only in the menu state and only when the touch drag is under 2
 * units and no lerp is running, so a scroll gesture is not read as a tap.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class Building : MonoBehaviour {

    private string name;
    private bool locked;
    public BuildingManager.BUILDING_TYPE type { get { return this.buildingType; } }

    [SerializeField] private BuildingManager.BUILDING_TYPE buildingType;
    private int hiscore;

    public void Initialize(BuildingContainer.BuildingData building, BuildingStatsContainer.BuildingStats stats)
    {
        this.name = building.name;
        this.locked = stats.locked;
        this.hiscore = stats.hiscore;
    }

    public void SelectEnd()
    {
        if (GameController.Instance.state == GameController.STATE.menu)
        {
            // The shop check exists only here; showLocked does not test getInShop, so its popup
            // can open while the shop is showing.
            if(Mathf.Abs(TouchControls.Instance.drag) < 2f && TouchControls.Instance.lerping == false && MenuController.Instance.getInShop == false)
            {
                TouchControls.Instance.resetBeforeStart(true);
                MenuController.Instance.BuildingSelect(this.buildingType);

                MenuController.Instance.playUIConfirmSFX();
            }
        }
    }

    public void showLocked()
    {
        if (GameController.Instance.state == GameController.STATE.menu)
        {
            if (Mathf.Abs(TouchControls.Instance.drag) < 2f && TouchControls.Instance.lerping == false)
            {
                // The enum value serves both as the data key suffix and as
                // MenuController.buildIndex, so value 3 reads the entries keyed building_3.
                int id = (int)buildingType;
                var tempBuilding = DataManager.Instance.getBuildingData("building_" + id);
                var tempStats = DataManager.Instance.getStatsData("building_" + id);
                MenuController.Instance.buildIndex = id;

                if (tempStats.comingSoon)
                {
                    PopupManager.Instance.ShowOnIndex((int)PopupManager.POPUP.comingSoonPanel);
                }
                else
                {
                    PopupManager.Instance.setOpenBldgPopup(tempBuilding);
                    PopupManager.Instance.ShowOnIndex((int)PopupManager.POPUP.openBldgPanel);
                }
            }
        }
    }

    public void unlock()
    {
        this.locked = false;
        this.hiscore = 0;
    }
}

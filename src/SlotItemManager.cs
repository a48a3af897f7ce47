/*
 * Runs the inventory screen of equippable slots. It copies DataManager.slotList onto a fixed list
 * of UI slot objects, tracks the selected and the equipped slot, and handles equip and delete
 * requests. The selected SlotData is set from outside through slotData, then checkIfEquip,
 * checkIfSet and checkIfDelete act on it. Each change is saved through DataManager.saveSlotData
 * and pushed to the UI by updateSlotItems, and deleting packs the remaining set items to the
 * front, after slot 0.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class SlotItemManager : MonoBehaviour
{

    [SerializeField] private GameObject equip_image;
    public static SlotItemManager Instance;

    [SerializeField] private List<GameObject> slotItemList;

    [SerializeField] private List<Sprite> slotSpriteList;

    [SerializeField] Transform scrollContentTransform;
    [SerializeField] private Button deleteBtn;

    bool firstLock = false;
    GameObject currentSlot = null;
    SlotData currentSlotData = null;
    /// <summary>
    /// Only one slot stays equipped: checkIfEquip clears equipped on this reference before
    /// equipping another.
    /// </summary>
    SlotData currentEquippedSlot = null;
    SlotData[] slotList;
    GameObject currentSelectedImage;

    public GameObject slot
    {
        get { return currentSlot; }
        set { currentSlot = value; }
    }

    public SlotData slotData
    {
        get { return currentSlotData; }
        set { currentSlotData = value; }
    }

    public SlotData equipSlotData
    {
        get { return currentEquippedSlot; }
        set { currentEquippedSlot = value; }
    }

    public bool locked
    {
        get { return firstLock; }
        set { firstLock = value; }
    }

    public GameObject selected
    {
        get { return currentSelectedImage; }
        set { currentSelectedImage = value; }
    }

    private void Awake()
    {
        Instance = this;

        this.currentEquippedSlot = null;
        this.currentSelectedImage = null;
        this.currentSlotData = null;
        this.currentSlot = null;
    }

    /// <summary>
    /// Compacts set items: every set slot whose p_id is not "default" is copied, in list order,
    /// into slots 1, 2 and on, and all later slots are cleared. For example, set items at indexes 2
    /// and 5 end up in 1 and 2, and slots 3 to the end get set and equipped false. Slot 0 is never
    /// written; equipped is cleared on every slot from 1 up, then the result is saved and redrawn.
    /// </summary>
    private void ArrangePantyItems()
    {
        List<SlotData> TempArrangements = new List<SlotData>();

        //Get all items that are set and place it at the start
        this.slotList = DataManager.Instance.slotList;
        foreach (SlotData data in slotList)
        {
            if (data.set && data.p_id != "default")
            {
                TempArrangements.Add(data);
            }
        }

        for (int i = 0; i < TempArrangements.Count; i++)
        {
            this.slotList[i + 1].description = TempArrangements[i].description;
            this.slotList[i + 1].name = TempArrangements[i].name;
            this.slotList[i + 1].effect = TempArrangements[i].effect;
            this.slotList[i + 1].p_id = TempArrangements[i].p_id;
            this.slotList[i + 1].set = true;
            this.slotList[i + 1].available = true;
            this.slotList[i + 1].equipped = false;
        }

        for (int i = TempArrangements.Count + 1; i < this.slotList.Length; i++)
        {
            this.slotList[i].set = false;
            this.slotList[i].equipped = false;
        }

        DataManager.Instance.saveSlotData();
        this.updateSlotItems();
    }

    public void initializeSlotItems()
    {
        // Opens only from the menu state with no lerp and no popup or subpopup open; otherwise the
        // call does nothing.
        if (GameController.Instance.state == GameController.STATE.menu && !TouchControls.Instance.lerping && !PopupManager.Instance.popupOpen && !PopupManager.Instance.subpopupOpen)
        {
            MenuController.Instance.playUIConfirmSFX();
            GameController.Instance.state = GameController.STATE.inventory;
            MenuController.Instance.HideMenuUI();

            firstLock = false;
            this.slotList = DataManager.Instance.slotList;

            PopupManager.Instance.ShowOnIndex((int)PopupManager.POPUP.equipPanel);

            // Walks slotItemList by index into slotList, so slotList needs at least as many
            // entries as there are UI items; a null entry leaves that UI item as it was.
            for (int i = 0; i < slotItemList.Count; i++)
            {
                SlotData slotData = slotList[i];
                if (slotData != null)
                {
                    slotItemList[i].GetComponent<SlotItemScript>().Initialize(slotData);
                    if (slotData.equipped)
                    {
                        slotItemList[i].GetComponent<SlotItemScript>().setSlotData();
                        toggleEquip(true);
                    }
                }
            }

            scrollContentTransform.position = new Vector3(scrollContentTransform.position.x, -2000, scrollContentTransform.position.z);
            AnalyticsHandler.Instance.LogSimpleEvent("VISIT_Inventory");
        }
    }

    public void updateSlotItems()
    {
        // Redraws every UI item from slotList, which initializeSlotItems or ArrangePantyItems must
        // already have assigned, then reapplies the selected slot object.
        this.firstLock = false;
        for (int i = 0; i < slotItemList.Count; i++)
        {
            SlotData slotData = slotList[i];
            if (slotData != null)
            {
                slotItemList[i].GetComponent<SlotItemScript>().Initialize(slotData);
            }
        }

        if (this.currentSlot != null)
        {
            this.currentSlot.GetComponent<SlotItemScript>().setSlotData();
        }
    }

    public void disablePrevSelected()
    {
        // Does nothing during active play; after hiding the image the reference to it is kept and
        // only the selected data is cleared.
        if (GameController.Instance.state != GameController.STATE.active)
        {
            if (this.currentSelectedImage != null)
            {
                this.currentSelectedImage.SetActive(false);
                this.currentSlotData = null;
            }
        }
    }
    public void toggleEquip(bool value)
    {
        // The argument is not read; every call just flags a popup as open.
        PopupManager.Instance.popupOpen = true;
    }

    public void checkIfEquip()
    {
        if (this.currentSlotData != null)
        {
            // Equips only an item that is set and not yet equipped: the previous equipped item is
            // unflagged first, then the change is saved and redrawn.
            if (!this.currentSlotData.equipped && this.currentSlotData.set)
            {
                if (currentEquippedSlot != null)
                {
                    currentEquippedSlot.equipped = false;
                }
                currentEquippedSlot = currentSlotData;
                currentSlotData.equipped = true;
                DataManager.Instance.saveSlotData();
                this.updateSlotItems();
            }
            if (this.currentSlotData.set)
            {
                this.toggleEquip(true);
            }
        }
    }

    public void checkIfSet()
    {
        if (this.currentSlotData != null)
        {
            if (this.currentSlotData.set)
            {
                // Opens the delete confirmation over the current panel instead of replacing it.
                PopupManager.Instance.ShowWithoutHide((int)PopupManager.POPUP.deleteSlotPanel);
            }
        }
    }

    public void checkIfDelete()
    {
        // Order matters here: equipped and set are cleared and p_id is read before
        // ArrangePantyItems runs, because that call rewrites slot fields in place.
        if (this.currentSlotData.set)
        {
            deleteBtn.interactable = true;
            if (this.currentSlotData.equipped)
            {
                currentEquippedSlot = null;
                this.currentSlotData.equipped = false;
            }
            this.currentSlotData.set = false;
            PopupManager.Instance.HideSpecific((int)PopupManager.POPUP.deleteSlotPanel);

            PantyItem pData = DataManager.Instance.getPantyDataByName(currentSlotData.p_id);
            PantyStats statsData = DataManager.Instance.getPantyStatsDataByName(currentSlotData.p_id);
            DataManager.Instance.specialPantyDeleted(pData, statsData);

            DataManager.Instance.saveSlotData();
            this.ArrangePantyItems();

            AnalyticsHandler.Instance.LogEvent("DEL_Item",
            "Panty Headgear", pData.name);

            AnalyticsHandler.Instance.LogSimpleEvent("FREQ_DeleteHeadgearPanty");
        }

    }

    public Sprite getPantySprite(int p_index)
    {
        return this.slotSpriteList[p_index];
    }
}

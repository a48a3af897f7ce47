using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One slot button in the equipment menu; Initialize sets which images show, setSlotData handles a
/// tap.
/// </summary>
public class SlotItemScript : MonoBehaviour {

    [SerializeField]
    private GameObject panty_image;

    [SerializeField]
    private GameObject addSlot_image;

    [SerializeField]
    private GameObject locked_image;

    [SerializeField]
    private GameObject selected_image;

    [SerializeField]
    private GameObject equipped_image;

    private SlotData slot;

    private string id;
    private string p_id;
    private string description;
    private string effect;
    private bool equipped;
    private bool available;
    private bool set;
    private bool buySlot;

    private int cost;

    void Start(){
        available = false;
    }

    public void Initialize(SlotData slot){
        this.slot = slot;

        id = slot.id;
        p_id = slot.p_id;
        description = slot.description;
        effect = slot.effect;
        equipped = slot.equipped;
        available = slot.available;
        set = slot.set;
        cost = slot.cost;
        buySlot = false;

        panty_image.SetActive(false);
        locked_image.SetActive(false);
        addSlot_image.SetActive(false);

        // The first unavailable slot found becomes the buyable one and raises the manager's locked
        // flag, so later unavailable slots show as locked; the flag must be cleared before slots
        // are built again or none becomes buyable.
        if(!available){
            if(!SlotItemManager.Instance.locked){   //current locked slot
                SlotItemManager.Instance.locked = true;
                addSlot_image.SetActive(true);
                buySlot = true;
            }else{
                //not the initial locked slot
                locked_image.SetActive(true);
            }
        }else{
            //slot is available so show the corresponding image
            if(set){    //check if slot has panty equipped
                panty_image.SetActive(true);
                // "default" maps to sprite 0, so catalogue items are shifted by one: item index 2
                // uses sprite 3.
                if(p_id == "default"){
                    //if panty is default, get sprite index 0
                    panty_image.GetComponent<Image>().sprite = SlotItemManager.Instance.getPantySprite(0);
                }else{
                    PantyItem panty = DataManager.Instance.getPantyDataByName(p_id);

                    //get the sprite according to its index
                    panty_image.GetComponent<Image>().sprite = SlotItemManager.Instance.getPantySprite(panty.index+1);
                }
            }

            addSlot_image.SetActive(false);
            locked_image.SetActive(false);
            equipped_image.SetActive(false);
        }

        //check if equipped so selected panty in the slot is equipped
        if(equipped){
            // The last equipped slot initialised wins if several are marked equipped.
            SlotItemManager.Instance.equipSlotData = this.slot;
            equipped_image.SetActive(true);
        }

    }
    /// <summary>
    /// sets the variables for slot
    /// </summary>
    public void setSlotData(){ 

        SoundHandler.Instance.PlaySFX(SoundHandler.SFX.button_confirm);

        // The previous highlight must be cleared before this one is stored as selected.
        SlotItemManager.Instance.disablePrevSelected();
        SlotItemManager.Instance.selected = selected_image;
        SlotItemManager.Instance.slot = gameObject; //this button object
        SlotItemManager.Instance.slotData = slot;

        selected_image.SetActive(true);

        //fill all required variables for the popup
        if(slot.available && slot.set){
            SlotItemManager.Instance.checkIfEquip();
            MenuController.Instance.setMenuHeadgear();  
        }else{
            SlotItemManager.Instance.toggleEquip(false);
        }

        // The buy popup clears the slot popup data, so a buyable slot never offers equip actions.
        if(buySlot){
            PopupManager.Instance.setSlotPopupCost(slot);
            PopupManager.Instance.ShowWithoutHide((int)PopupManager.POPUP.buySlotPanel);
            PopupManager.Instance.setSlotPopup(null);
        }else{
            PopupManager.Instance.setSlotPopup(slot);
        }

        if(p_id == "default" || !slot.set){    //if default, unequip interactable will be false
            // The default item and empty slots can't be unequipped.
            MenuController.Instance.toggleInteractable((int)MenuController.UI.deleteBtn, false);  //unequip
        }else{
            MenuController.Instance.toggleInteractable((int)MenuController.UI.deleteBtn, true);
        }
    }

}

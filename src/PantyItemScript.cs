/*
 * Drives one selectable item in a scrolling collection menu. Initialize copies an item's record
 * and its stats, then shows a locked or unlocked collection sprite. Selecting the item snaps the
 * surrounding carousel to a given index, and both pantySelect and checkIfUnlocked pass the stored
 * data and stats to DataManager.showIfUnlocked. Because of this, Initialize must run before either
 * of those methods.
 */
using UnityEngine;
using UnityEngine.UI;

public class PantyItemScript : MonoBehaviour {
    private string id;
    private string p_id;
    private string description;
    private Sprite sprite;
    private int chance;
    private int cost;
    private bool locked;
    private bool maxedOut;

    private PantyItem data;
    private PantyStats stats;

    private GameObject objectContent;
    private GameObject carousel;

    public bool toggleLock {
        get { return locked; }
        set { locked = value; }
    }

    void Awake() {
        // This expects the item to sit under a content object whose own parent is the carousel,
        // which must carry the ScrollSnap that pantySelect uses.
        objectContent = transform.parent.gameObject;
        carousel = objectContent.transform.parent.gameObject;
    }
    // Use this for initialization
    void Start() {
        locked = false;
    }

    public void Initialize(PantyItem panty, PantyStats stats) {
        id = panty.id;
        p_id = panty.p_id;
        locked = stats.locked;
        description = panty.description;
        chance = stats.chance;
        cost = stats.cost;
        maxedOut = stats.maxedOut;

        // The sprite index comes from the record found through p_id, not from the item passed in,
        // so the two can point to different entries.
        PantyItem pItem = DataManager.Instance.getPantyDataByName(p_id);
        if (!locked) {
            GetComponent<Image>().sprite = MenuController.Instance.getCollectionSprite(false, pItem.index);
        }
        else {
            GetComponent<Image>().sprite = MenuController.Instance.getCollectionSprite(true, pItem.index);
        }

        data = panty;
        this.stats = stats;
    }

    public void pantySelect(int p_index) {
        // p_index is passed straight to SnapToTarget; this method does not check its range.
        carousel.GetComponent<ScrollSnap>().SnapToTarget(p_index);
        DataManager.Instance.showIfUnlocked(data, stats);
    }

    public void checkIfUnlocked() {
        DataManager.Instance.showIfUnlocked(data, stats);
    }
}

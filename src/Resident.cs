/*
 * Drives one resident sprite shown in a window. init sets it up as a silhouette, then the Show
 * coroutine reveals it, plays its idle animation and triggers the resident tutorial and any
 * per-type side object. After a delay, Show returns it to a silhouette and deactivates the object.
 * reposition places it at a window position with a per-type offset. reset, hit and StopActions let
 * other code end, react to or freeze a showing.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class Resident : MonoBehaviour {

    public enum TYPE{
        granny,
        babe0,
        babe1,
        babe2,
        smelly_dude,
        tyke,
        school_girl,
        crying_baby,
        none

    };

    private Resident.TYPE residentType;
    private SpriteRenderer spriteRenderer;
    private Transform myTransform;
    private Animator animator;
    private Window window;

    private Sprite silhouetteSprite;
    private Sprite residentSprite;
    private Panty pantyScript;

    private bool isActive;
    private bool isSpecial;
    private bool isHit;

    private Vector3 origin;

    public bool active{
        get{
            return isActive;
        }
    }

    public Resident.TYPE type{
        get{
            return residentType;
        }
    }

    private void Awake(){
        myTransform = transform;
        spriteRenderer = gameObject.GetComponent("SpriteRenderer") as SpriteRenderer;
    }

    private void Start(){
        isActive = false;
        isSpecial = false;
        isHit = false;

        origin = transform.position;
    }

    /// <summary>
    /// Timeline for a normal resident with waitDelay 1.6: revealed at 1.0 s, silhouetted at 2.6 s,
    /// deactivated at 3.5 s. A special one is revealed at 0.8 s, silhouetted at 3.1 s and
    /// deactivated at 4.0 s.
    /// </summary>
    private IEnumerator Show(float waitDelay){
        if(isSpecial){
            yield return new WaitForSeconds(0.8f);
        }else{
            yield return new WaitForSeconds(1.0f);
        }

        spriteRenderer.sortingOrder = 2;

        this.changeSpriteImage(residentSprite);

        animator.enabled = true;
        // Clip names are built from the enum name, so each TYPE needs matching
        // resident_<type>_idle and resident_<type>_hit states.
        animator.Play("resident_"+residentType.ToString()+"_idle");
        
        ResidentManager.Instance.StartCoroutine("ShowResidentTutorial",residentType);

        // Started by name so StopActions can stop it with StopCoroutine on the same name.
        StartCoroutine("willPlaceObject");

        // active is true only from the reveal until the silhouette returns.
        isActive = true;


        if(isSpecial){
            yield return new WaitForSeconds(waitDelay + 0.7f);
        }else{
            yield return new WaitForSeconds(waitDelay);
        }

        animator.Stop();
        animator.enabled = false;

        isActive = false;
        this.changeSpriteImage(silhouetteSprite);

        spriteRenderer.sortingOrder = 0;

        yield return new WaitForSeconds(0.9f);
        gameObject.SetActive(false);

    }

    private void changeSpriteImage(Sprite sprite){
        spriteRenderer.sprite = sprite;
    }

    /// <summary>
    /// tyke and smelly_dude drop their object 1.5 s after the reveal, which with the 1.6 s display
    /// still falls while they are revealed. school_girl and crying_baby spawn theirs at once, and
    /// other types place nothing.
    /// </summary>
    private IEnumerator willPlaceObject(){

        if(residentType == TYPE.tyke){
            yield return new WaitForSeconds(1.5f);
            EnvObjectManager.Instance.generateObject(transform.position, EnvObject.TYPE.potato_bulb);
        }
        else if(residentType == TYPE.smelly_dude){
            yield return new WaitForSeconds(1.5f);

            EnvObjectManager.Instance.generateObject(transform.position, EnvObject.TYPE.smelly_brief);
        }
        else if(residentType == TYPE.school_girl){
            EnvObjectManager.Instance.generateObject(transform.position, EnvObject.TYPE.cat);
        }
        else if(residentType == TYPE.crying_baby){
            MiscManager.Instance.generateObject(transform.position, MiscObject.TYPE.cry_indicator, Player.POWER.none);
        }
    }

    /// <summary>
    /// Reactivates the object and resets per-showing state. p_animator and p_window must be
    /// non-null, since Show, reset and StopActions use them; panty may be null.
    /// </summary>
    public void init(Sprite s_sprite, GameObject panty, Sprite r_sprite, Resident.TYPE type, bool special, Animator p_animator, Window p_window){
        gameObject.SetActive(true);

        spriteRenderer = gameObject.GetComponent("SpriteRenderer") as SpriteRenderer;
        spriteRenderer.sortingOrder = 0;
        silhouetteSprite = s_sprite;
        residentSprite = r_sprite;
        residentType = type;
        animator = p_animator;
        window = p_window;
        isSpecial = special;
        isHit = false;

        if(panty != null){
            pantyScript = panty.GetComponent("Panty") as Panty;
        }else{
            pantyScript = null;
        }

        animator.enabled = false;

        this.changeSpriteImage(s_sprite);

        // A school_girl stays revealed for 3.7 s instead of 1.6 s.
        if(residentType == TYPE.school_girl){
            StartCoroutine("Show",3.7f);
        }else{
            StartCoroutine("Show",1.6f);
        }
    }

    /// <summary>
    /// The per-type offset is added to pos; for example, a granny at (2, 3) lands at (2.05, 2.54).
    /// This relies on Awake having cached myTransform.
    /// </summary>
    public void reposition(Vector3 pos){
        origin = pos;
        switch(residentType){
            case TYPE.granny:
                origin.y -= 0.46f;
                origin.x += 0.05f;
                break;
            case TYPE.tyke:
                origin.x += 0.2f;
                origin.y -= 0.6f;
                break;
            case TYPE.babe0:
                origin.x += 0.19f;
                origin.y -= 0.03f;
                break;
            case TYPE.babe1:
                origin.x += 0.19f;
                origin.y -= 0.15f;
                break;
            case TYPE.babe2:
                origin.x += 0.19f;
                origin.y -= 0.15f;
                break;
            case TYPE.school_girl:
                origin.x -= 0.05f;
                origin.y -= 0.15f;
                break;
            case TYPE.smelly_dude:
                origin.y -= 0.17f;
                break;
            case TYPE.crying_baby:
                origin.x -= 0.08f;
                origin.y -= 0.06f;
                break;
            default :
                break;
        }
        myTransform.position = origin;
    }

    public void reset(){
        // Stopping the coroutines first ensures a pending reveal or deactivation from Show cannot
        // run after the reset.
        StopAllCoroutines();
        isActive = false;
        isHit = false;
        animator.Stop();
        animator.enabled = false;
        if(silhouetteSprite != null){
            this.changeSpriteImage(silhouetteSprite);
        }
        spriteRenderer.sortingOrder = 0;
        gameObject.SetActive(false);
    }

    /// <summary>
    /// WaitForSeconds(0) defers the hit animation to a later frame rather than playing it within
    /// the caller's frame.
    /// </summary>
    public IEnumerator hit(){
        isHit = true;
        yield return new WaitForSeconds(0f);
        spriteRenderer.sortingOrder = 2;
        animator.enabled = true;
        animator.Play("resident_"+residentType.ToString()+"_hit");
    }

    public void checkIfObjectAvailable(){
        if(window.bonusObjectSet){
            Panty panty = window.bonusObject.GetComponent("Panty") as Panty; 
            panty.collect();
        }
    }
    
    /// <summary>
    /// Stops only this resident's own two coroutines, leaving its sprite and flags as they are. It
    /// also halts every coroutine on its window (pending slide-down, opening and spawn timers) and
    /// turns the window light off.
    /// </summary>
    public void StopActions(){
        StopCoroutine("Show");
        StopCoroutine("willPlaceObject");
        window.StopAllCoroutines();
        window.light.active= false;
    }
}

/*
 * Controls one building window. It slides open to show a resident with its light, holds an
 * environment object and a bonus panty object, and can be greyed out to block spawning for a
 * while. initialize sets the sprite and column. slideUp stores the resident and light, plays the
 * opening clip and schedules both the end of the opening phase and the slide back down. Other code
 * reads getActive, opening and spawn to learn the window's phase. idle, reset and closeWindow
 * return it to rest with different scope: only closeWindow resets the resident and light, and only
 * reset restores spawning.
 */
using UnityEngine;
using System.Collections;

public class Window : MonoBehaviour {

    private GameObject resident;
    private GameObject lightObj;
    private LightObj lightScript;
    private Transform myTransform;
    

    private bool isActive;
    private bool isObjectSet;
    private bool isBonusObjectSet;
    private bool canSpawn;
    private bool isOpening;
    private int column;

    private GameObject envObject;
    private EnvObject envObjectScript;
    private GameObject pantyObj;

    //properties
    public GameObject eObject{
        get{
            return this.envObject;
        }
        set{
            this.envObject = value;
        }
    }

    public bool getActive{
        get{
            return this.isActive;
        }
        set{
            this.isActive = value;
        }
    }

    public bool objectSet{

        get{
            return isObjectSet;
        }
        set{
            isObjectSet = value;
        }
    }

    public bool bonusObjectSet{
        get{
            return this.isBonusObjectSet;
        }
        set{
            this.isBonusObjectSet = value;
        }

    }

    public GameObject bonusObject{
        get{ 
            return this.pantyObj; 
        }
        set{
            this.pantyObj = value;
        }
    }

    public bool spawn{
        get{
            return this.canSpawn;
        }
        set{
            this.canSpawn = value;
        }
    }

    public bool opening{
        get{
            return this.isOpening;
        }
        set{
            this.isOpening = value;
        }
    }

    public int col{
        get{
            return this.column;
        }
        set{
            this.column = value;
        }
    }

    public LightObj light{
        get{
            return this.lightScript;
        }
    }

    public GameObject res{
        get{
            return this.resident;
        }
    }

    void Awake(){
        canSpawn = true;
        //set the variables
        myTransform = transform;
    }

    private IEnumerator toggleOpening(float waitDelay){
        yield return new WaitForSeconds(waitDelay);
        isOpening = false;
    }
 
    public IEnumerator slideDown(float waitDelay){
        yield return new WaitForSeconds(waitDelay);
        gameObject.GetComponent<Animator>().Play("windowSlide_down");
        yield return new WaitForSeconds(1f);
        isActive = false;
        isOpening = false;
    }

    /// <summary>
    /// A null col keeps the current column and changes only the building sprite.
    /// </summary>
    public void initialize(int? col, int buildingIndex){

        gameObject.GetComponent<SpriteRenderer>().sprite = WindowManager.Instance.getSprite(buildingIndex);

        if(col != null)
            this.column = (int)col;
    }

    /// <summary>
    /// light must carry a LightObj component. For a normal opening, opening clears at 1.7 s (1.4 s
    /// when fast). The slide-down starts at 2.8 s (6 s for school_girl), and getActive clears one
    /// second after that, at 3.8 s.
    /// </summary>
    public void slideUp(Resident.TYPE type, bool normal, GameObject res, GameObject light){

        resident = res;
        lightObj = light;
        lightScript = light.GetComponent("LightObj") as LightObj;

        isActive = true;
        isOpening = true;

        if(normal){
            gameObject.GetComponent<Animator>().Play("windowSlide_active");
            StartCoroutine(toggleOpening(1.7f));
        }else{
             gameObject.GetComponent<Animator>().Play("windowSlide_active_fast");
            StartCoroutine(toggleOpening(1.4f));
        }
        if(type == Resident.TYPE.school_girl){
            StartCoroutine(slideDown(6f));
        }else{
            StartCoroutine(slideDown(2.8f));
        }
    }

    /// <summary>
    /// Cancels pending opening, slide-down and spawn timers. A cancelled disableSpawn leaves the
    /// window grey with spawn still false.
    /// </summary>
    public void idle(){
        StopAllCoroutines();
        gameObject.GetComponent<Animator>().Play("windowSlide_idle");
        myTransform.position = Vector3.zero;
        isActive = false;
        isOpening = false;
    }

    /// <summary>
    /// Animator speed does not scale the WaitForSeconds timers here, so at other speeds the flags
    /// change out of step with the clips.
    /// </summary>
    public void setAnimSpeed(float value){
        gameObject.GetComponent<Animator>().speed = value;
    }
    
    /// <summary>
    /// With a delay of 3, the window is drawn at half brightness and refuses spawns for 3 seconds,
    /// then returns to full colour.
    /// </summary>
    public IEnumerator disableSpawn(float delay){
        gameObject.GetComponent<SpriteRenderer>().color = new Color (0.5f,0.5f,0.5f,1f);
        this.canSpawn = false;
        yield return new WaitForSeconds(delay);
        this.canSpawn = true;
        gameObject.GetComponent<SpriteRenderer>().color = new Color (1f,1f,1f,1f);
    }

    /// <summary>
    /// The references are cleared after each reset, so a repeated call does nothing.
    /// </summary>
    public void stopWindowOpen(){
        
        if(resident != null){
            resident.GetComponent<Resident>().reset();
            resident = null;
        }

        if(lightObj != null){
            lightObj.GetComponent<LightObj>().reset();
            lightObj = null;
        }

    }

    public void setBonusObject(GameObject gObj){
        this.pantyObj = gObj;
        this.isBonusObjectSet = true;
    }

    /// <summary>
    /// Only normal_1 and normal_2 bonus objects are released; other types stay attached and
    /// isBonusObjectSet stays true.
    /// </summary>
    public IEnumerator releaseBonusObject(float waitDelay){
        yield return new WaitForSeconds(waitDelay);
        // Checked after the wait, so whichever bonus is attached at that moment is the one
        // considered.
        if(pantyObj != null && isBonusObjectSet){
            if(pantyObj.GetComponent<Panty>().type == Panty.TYPE.normal_1 || pantyObj.GetComponent<Panty>().type == Panty.TYPE.normal_2){
                pantyObj.GetComponent<Panty>().reset();
                pantyObj = null;
                this.isBonusObjectSet = false;
            }
        }
    }

    /// <summary>
    /// A pigeon_poop object is not reset, but the window forgets it either way.
    /// </summary>
    public void releaseObject(){
        if(envObjectScript != null){
            if(envObjectScript.getType != EnvObject.TYPE.pigeon_poop){
                envObjectScript.reset();
            }
            resetEnvObject();
        }
    }

    /// <summary>
    /// Only drops the references and the flag; the object itself is not reset.
    /// </summary>
    public void resetEnvObject(){
        envObject = null;
        envObjectScript = null;
        this.isObjectSet = false;
    }

    public void releaseObjects(){
        releaseObject();
        // The bonus release runs as a coroutine, so it finishes on a later frame and only starts
        // while this object is active.
        StartCoroutine(releaseBonusObject(0.0f));
    }


    /// <summary>
    /// Does not set objectSet; callers set that flag themselves.
    /// </summary>
    public void setEnvObject(GameObject _obj){
        envObject = _obj;
        envObjectScript = _obj.GetComponent("EnvObject") as EnvObject;
    }

    /// <summary>
    /// Unlike closeWindow, this does not reset the resident or light; like idle, it stops a pending
    /// slide-down and clears isActive and isOpening.
    /// </summary>
    public void reset(){

        StopAllCoroutines();
        gameObject.GetComponent<SpriteRenderer>().color = new Color (1f,1f,1f,1f);

        gameObject.GetComponent<Animator>().Play("windowSlide_idle");
        
        // Must follow StopAllCoroutines, or the bonus-release coroutine it starts would be stopped
        // as well.
        releaseObjects();
        
        
        canSpawn = true;
        resident = null;
        isActive = false;
        isOpening = false;

        myTransform.position = Vector3.zero;
    }

    /// <summary>
    /// The resident and light are reset first, and a pending slide-down is stopped; the slide-down
    /// only plays if the window was open.
    /// </summary>
    public void closeWindow(){
        StopAllCoroutines();
        stopWindowOpen();
        gameObject.GetComponent<SpriteRenderer>().color = new Color (1f,1f,1f,1f);

        if(isActive){
            gameObject.GetComponent<Animator>().Play("windowSlide_down");
            isActive = false;
            isOpening = false;
        }
        releaseObjects();

        myTransform.position = Vector3.zero;
        
    }
}

/*
 * Spawns visual effects at a point, offset 0.1 on x in every path. generateParticle pools its
 * effects by PARTICLE type, reusing an inactive one of that type or instantiating the matching
 * prefab; resident and object effects are instantiated fresh on each call and never enter the
 * pool.
 */
using System.Collections.Generic;
using UnityEngine;

public class ParticleManager : MonoBehaviour
{
    public static ParticleManager Instance;

    public enum PARTICLE
    {
        panty_collect,
        brief_collect,
        powerup_collect,
        panty_equip,
        panty_shine,
        jump_dust,
        generic_hit
    };

    /// <summary>
    /// Indexed by the PARTICLE value, so the prefabs must follow the enum's order.
    /// </summary>
    [SerializeField] List<GameObject> particlePrefabList;

    [SerializeField] List<GameObject> residentFxList;
    [SerializeField] List<GameObject> objectFxList;

    List<GameObject> particleList;

	void Awake()
	{
        Instance = this;

        // Created in Awake so the pool exists as soon as Instance is set.
        particleList = new List<GameObject>();
	}

    void getOrCreate(GameObject p_obj, PARTICLE p_type, Vector3 p_pos)
    {
        for (int i = 0; i < particleList.Count; i++)
        {
            // Type is matched as well as inactivity because the pool holds every kind of effect
            // together.
            if (!particleList[i].activeSelf && particleList[i].GetComponent<Particle>().type == p_type)
            {
                particleList[i].SetActive(true);
                particleList[i].GetComponent<Particle>().play(new Vector3(p_pos.x + 0.1f, p_pos.y, p_pos.z));

                return;
            }
        }

        GameObject obj = (GameObject)Instantiate(p_obj, new Vector3(p_pos.x + 0.1f, p_pos.y, p_pos.z), Quaternion.identity);
        // A new object gets its type here; reused ones keep it, which is what the match above
        // reads.
        obj.GetComponent<Particle>().init(p_type);

        obj.transform.parent = gameObject.transform;
        particleList.Add(obj);
    }

    public void generateParticle(Vector3 pos, PARTICLE particle)
    {
        getOrCreate(particlePrefabList[(int)particle], particle, pos);
    }

    public void generateResidentFX(Vector3 pos, int index)
    {
        GameObject obj = (GameObject)Instantiate(residentFxList[index], new Vector3(pos.x + 0.1f, pos.y, pos.z), Quaternion.identity);
        obj.transform.parent = gameObject.transform;
    }

    public void generateObjectFX(Vector3 pos, int index)
    {
        GameObject obj = (GameObject)Instantiate(objectFxList[index], new Vector3(pos.x + 0.1f, pos.y, pos.z), Quaternion.identity);
        obj.transform.parent = gameObject.transform;
    }
}

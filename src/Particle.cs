/*
 * Wraps a ParticleSystem and tags it with a ParticleManager type. Calling init sets that tag and
 * plays the effect where it stands, while play moves it to a point first.
 */
using UnityEngine;

public class Particle : MonoBehaviour {
    private Transform myTransform;
    private ParticleSystem particle;

    private ParticleManager.PARTICLE particleType;

    public ParticleManager.PARTICLE type { get { return particleType; } }

    void Awake() {
        // Awake caches the transform so play can reuse it on each call.
        myTransform = transform;
        particle = GetComponent<ParticleSystem>();
    }

    public void init(ParticleManager.PARTICLE p_type) {
        particleType = p_type;
        particle.Play();

    }

    public void play(Vector3 p_pos) {
        myTransform.position = p_pos;
        particle.Play();
    }
}

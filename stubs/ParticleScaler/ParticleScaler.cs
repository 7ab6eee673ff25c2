// Stand-in for the Particle Scaler plug-in: scales a particle effect. Particles are not drawn
// here; it holds the scale set on it.
using UnityEngine;

public class ParticleScaler : MonoBehaviour
{
	public float particleScale = 1.0f;
	public bool alsoScaleGameobject = true;
}

/*
 * Scrolls a texture offset on one material of this renderer each frame, from game time, in a
 * coroutine started on enable.
 */
using System.Collections;
using UnityEngine;

public class ScrollingUVs : MonoBehaviour
{
	[SerializeField] private int materialIndex = 0;
	[SerializeField] private Vector2 uvAnimationRate = new Vector2(1.0f, 0.0f);
	[SerializeField] private string textureName = "_MainTex";
	[SerializeField] private float speed = 0.1f;

	private Vector2 _uvOffset = Vector2.zero;
	private Renderer _renderer;
	private Material[] _materials;

	void Start()
	{
		_renderer = GetComponent<Renderer>();
		_materials = _renderer.materials;
	}

	private void OnEnable()
	{
		StartCoroutine(doScroll());
	}

	IEnumerator doScroll()
	{
		while(true)
		{
			// Yielding first lets Start, which runs after OnEnable, cache the renderer and
			// materials before they are read.
			yield return null;
			float time = Time.time * speed;
			// For example, Time.time 25, speed 0.1 and rate x 1 give 2.5 % 1 = 0.5.
			_uvOffset.x = (uvAnimationRate.x * time) % 1;
			_uvOffset.y = (uvAnimationRate.y * time) % 1;
			if(_renderer.enabled)
			{
				if(_materials.Length >= materialIndex + 1)
				{
					Material mat = _materials[materialIndex];
					if(mat != null)
					{
						mat.SetTextureOffset(textureName, _uvOffset);
					}
				}
			}
		}
	}
}

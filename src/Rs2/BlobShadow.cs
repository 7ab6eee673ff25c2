/*
 * Places a flat shadow under its parent object, sizing it once from the parent's collider and then
 * moving it to the ground below the parent. A shadow on the same layer as its parent, or one
 * marked static, is placed once in Awake. Any other shadow is placed again every LateUpdate while
 * its renderer is visible. Placement only happens while a PlayManager or SquareManager singleton
 * exists.
 */
using UnityEngine;
using System.Runtime.CompilerServices;

namespace Rs2
{
	public class BlobShadow : MonoBehaviour
	{
		[SerializeField] bool isStatic;
		
		Transform _transform;
		Transform _parent;
		Renderer _renderer;
		
		[MethodImpl( MethodImplOptions.NoInlining )]
		void Awake()
		{
			_transform = transform;
			_parent = _transform.parent;
			_renderer = GetComponent<Renderer>();

			if( _transform.gameObject.layer == _parent.gameObject.layer ) // if layer is same, it will be naturally static.
				isStatic = true;
			
			setSize();
			placeToGround();
		}
		
		
		[MethodImpl( MethodImplOptions.NoInlining )]
		void LateUpdate()
		{
			if( !isStatic )
			{
				if( _renderer.isVisible ) // only update when rendered.
					placeToGround();
			}
		}
		
		
		[MethodImpl( MethodImplOptions.NoInlining )]
		public void show( bool on )
		{
			_renderer.enabled = on;
		}
		
		
		[MethodImpl( MethodImplOptions.NoInlining )]
		void setSize()
		{
			var parentCollider = _parent.GetComponent<Collider>();
			
			if( parentCollider == null )
				return;
			
			var parentBounds = parentCollider.bounds;
			var size = parentBounds.size;
			
			// Example: parent bounds of 2 on x and 1 on z give a scale of (3, 1, 3), and without a
			// collider the scale is left as it is.
			var maxSize = Mathf.Max( size.x, size.z ) * 1.5f;
			
			var scale = new Vector3( maxSize, 1, maxSize );
			
			_transform.localScale = scale;
		}
		
		
		[MethodImpl( MethodImplOptions.NoInlining )]
		void placeToGround()
		{
			if( !( MonoSingleton<PlayManager>.hasInstance() || MonoSingleton<SquareManager>.hasInstance() ) )
				return;
			
			_transform.rotation = Rotation.identity;
			
			var pos = _parent.position;

			if( !isStatic )
				pos = Position.raycastToGround( pos, 2048, 2f, 100f );
			
			pos.y = pos.y + 0.02f; // bit higher from ground.
			
			_transform.position = pos;
		}
	}
}

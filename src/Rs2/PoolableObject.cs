using UnityEngine;

namespace Rs2
{
	/// <summary>
	/// 오브젝트 풀 기능을 사용하려면 해당 스크립트를 상속해라.
	/// </summary>
	public class PoolableObject : MonoBehaviour
	{
		private Transform _transform;

		private ObjectPool _objectPool;

		/// <summary>
		/// 트랜스폼 캐싱.
		/// </summary>
		/// <value>The cached transform.</value>
		public Transform cachedTransform
		{
			get
			{
				// Null until Awake runs, so setPosition and setRotation fail if called on an
				// object that has not woken yet.
				return _transform;
			}
		}

		/// <summary>
		/// 트랜스폼 캐싱.
		/// </summary>
		protected virtual void Awake()
		{
			_transform = transform;
		}

		/// <summary>
		/// 생성과 동시에 풀에 등록.
		/// </summary>
		public virtual void initialize(ObjectPool pool)
		{
			_objectPool = pool;
		}

		/// <summary>
		/// Position 설정.
		/// </summary>
		/// <param name="position">Position.</param>
		public void setPosition(Vector3 position)
		{
			_transform.position = position;
		}
		
		/// <summary>
		/// Rotation 설정.
		/// </summary>
		/// <param name="rotation">Rotation.</param>
		public void setRotation(Quaternion rotation)
		{
			_transform.rotation = rotation;
		}

		/// <summary>
		/// 풀에 게임오브젝트 반환.
		/// </summary>
		public void release()
		{
			// Without a pool the call does nothing; the object stays active and is never destroyed
			// here.
			if (_objectPool != null)
			{
				_objectPool.release(gameObject);
			}
		}

		/// <summary>
		/// 풀에 해제된 상태인지 여부.
		/// </summary>
		/// <returns><c>true</c>, if released was ised, <c>false</c> otherwise.</returns>
		public bool isReleased()
		{
			// Released means inactive in the hierarchy's own flag; activeSelf ignores parents, so
			// an object under a disabled parent still counts as in use.
			return !gameObject.activeSelf;
		}

		/// <summary>
		/// 풀에 넣어 사용하고 있는 여부.
		/// </summary>
		/// <returns><c>true</c>, if pooling was ised, <c>false</c> otherwise.</returns>
		public bool isPooling()
		{
			return _objectPool != null;
		}
	}
}

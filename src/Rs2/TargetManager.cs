/*
 * Tracks one target entity and shows a marker effect at it. setTarget stores the target, replaces
 * or hides the marker, and for boss NPCs hands the target to the HUD and its transform to the
 * camera lockOn, passing null otherwise. A coroutine started on enable moves the marker to the
 * target each frame, hiding it when the target is null.
 */
using System.Collections;
using UnityEngine;

namespace Rs2
{
	public class TargetManager : MonoSingleton<TargetManager>
	{
		public string targetMarkerName;

		private Particle _targetMarker;
		private BaseEntity _currentTarget;

		private void OnEnable()
		{
			StartCoroutine(doUpdateTargetMarker());
		}

		public void setTarget(BaseEntity target)
		{
			_currentTarget = target;

			if (_currentTarget != null)
			{
				showTargetMarker();
			}
			else
			{
				hideTargetMarker();
			}

			Transform follwTarget = null;

			if (isBoss(_currentTarget))
			{
				follwTarget = _currentTarget.cachedTransform;

				MonoSingleton<HudController>.instance.setTarget(_currentTarget);
			}

			MonoSingleton<MainPlayCamera>.instance.lockOn(follwTarget);
		}

		bool isBoss(BaseEntity entity)
		{
			if (entity == null)
				return false;

			if (!entity.isNpc)
				return false;

			Npc npc = entity as Npc;

			return npc.isBoss;
		}

		private void showTargetMarker()
		{
			// Releases any earlier marker first so only one exists.
			hideTargetMarker();

			Vector3 targetSize = _currentTarget.GetComponent<Collider>().bounds.size;
			Bounds targetBounds = _currentTarget.GetComponent<Collider>().bounds;
			// Scale is 1.2 times the wider horizontal collider extent, e.g. x 2, z 3 gives 3.6.
			float targetScale = Mathf.Max(targetSize.x, targetSize.z) * 1.2f;

			_targetMarker = _currentTarget.cachedFx.playEffectAt(targetMarkerName, _currentTarget.cachedTransform.position, 0, targetScale);
		}

		private void hideTargetMarker()
		{
			if (_targetMarker != null)
			{
				_targetMarker.release();
				_targetMarker = null;
			}
		}

		private IEnumerator doUpdateTargetMarker()
		{
			while (true)
			{
				yield return null;

				if (_currentTarget != null)
				{
					Vector3 atTargetPos = _currentTarget.cachedTransform.position;
					atTargetPos.y = atTargetPos.y;
					_targetMarker.cachedTransform.position = atTargetPos;
				}
				else
				{
					hideTargetMarker();
				}
			}
		}
	}
}

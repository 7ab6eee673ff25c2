/*
 * Drives a pooled visual effect built from the particle systems and an optional trail renderer
 * found in its children. Awake silences them on pooled instances, and play can drop the effect
 * onto the floor first. It then restarts the particles a frame later, brings the trail back two
 * frames later, and may start a follow-up effect from another pool. setTarget either places the
 * effect once or starts a per-frame follow that releases it when the target is gone or dead. After
 * lifeTime the effect releases or destroys itself, and OnDisable clears the systems and forgets
 * the target before reuse.
 */
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;

namespace Rs2
{
    public class Particle : PoolableObject
    {
        /// <summary>
        /// Seconds after play before the effect ends itself; zero or less means doPlayParticle
        /// never ends it.
        /// </summary>
        public float lifeTime;

        public bool shouldPlaceToGround;
        public bool shouldFollowTarget;
        public bool shouldFollowRotation;
        public bool shouldFollowRotationOnce;
        public bool shouldReleaseWhenTargetIsDead;
        public string extraParticleName;
        public float extraParticleDelay;

        private ParticleSystem[]    _particles;
        private TrailRenderer       _trailRenderer;
        /// <summary>
        /// Last non-negative trail time seen, kept because enableTrailLater sets the renderer's
        /// time to -1 while the trail is hidden.
        /// </summary>
        private float               _trailTime;
        private ParticleScaler      _scaler;
        /// <summary>
        /// Scale rounded to two decimals, passed on to the extra particle so both effects match in
        /// size.
        /// </summary>
        private float               _scale;

        private Transform           _followingTarget;
        private Vector3             _targetOffset;

        public bool hasTrail { [MethodImpl(MethodImplOptions.NoInlining)] get { return _trailRenderer != null; } }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void Awake()
        {
            base.Awake();

            _particles = GetComponentsInChildren<ParticleSystem>();
            // Only pooled instances are stopped here, with playOnAwake off, so idle copies stay
            // invisible until play is called.
            if (_particles != null && isPooling())
            {
                for ( int i = 0; i < _particles.Length; ++i )
                {
                    ParticleSystem particle = _particles[i];
                    particle.playOnAwake = false;
                    particle.Clear();
                    particle.Stop();
                }
            }

            _trailRenderer = GetComponentInChildren<TrailRenderer>();
            if ( _trailRenderer != null && isPooling() )
                _trailRenderer.enabled = false;
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected virtual void OnDisable()
        {
            if (_trailRenderer != null)
                _trailRenderer.enabled = false;

            if ( _particles != null )
            {
                for (int i = 0; i < _particles.Length; ++i)
                {
                    ParticleSystem particle = _particles[i];
                    particle.Clear();
                    particle.Stop();
                }
            }

            // Clearing the target keeps a reused instance from following whatever it tracked
            // before.
            _followingTarget = null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void initialize( ObjectPool pool )
        {
            base.initialize( pool );
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void play()
        {
            if ( shouldPlaceToGround )
            {
                // The ray tests the floor mask only. Lifting the result by 0.02 keeps the
                // effect from z-fighting with the ground surface.
                Vector3 position = Position.raycastToGround( cachedTransform.position, Layers.floorMask, 2.0f, 100.0f );
                position.y += 0.02f;
                cachedTransform.position = position;
            }

            if ( _trailRenderer != null )
            {
                // The trail is handled by its own coroutine because it needs a two-frame delay
                // that the particles do not.
                StartCoroutine(enableTrailLater());
            }

            StartCoroutine( doPlayParticle() );

            if (!string.IsNullOrEmpty(extraParticleName))
            {
                // The delay runs on the pool manager rather than this object, so the follow-up
                // effect can still start after this one has been released; the check on
                // cachedTransform stops it if this object was destroyed meanwhile.
                MonoSingleton<ObjectPoolManager>.instance.StartCoroutine(doPlayExtraParticle());
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void setTarget( Transform target, Vector3 offset, bool shouldRotate = true )
        {
            if ( target == null )
                return;

            if ( shouldFollowTarget == false )
            {
                setPosition( target.position + offset );
                setRotation( target.rotation );
                return;
            }

            _followingTarget    = target;
            _targetOffset = offset;

            // Per-frame rotation happens only when the caller and the shouldFollowRotation flag
            // both allow it. For example, a caller passing true with the flag false gives false.
            shouldRotate &= shouldFollowRotation;
            StartCoroutine( doFollowTarget( shouldRotate ) );
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void setLifeTime( float lifeTime )
        {
            this.lifeTime = lifeTime;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void setScale( float scale )
        {
            // For example, 1.234 becomes 1.23, while the unrounded value still goes to the scaler.
            _scale = Mathf.Round(scale * 100f) / 100f;

            if ( _scaler == null )
            {
                // No scaler is added for a scale of 1. Once one exists, every later call updates
                // it, so setting 1 again resets an earlier scale.
                if ( UnityEngine.Mathf.Approximately( scale, 1.0f ) )
                    return;

                _scaler = gameObject.AddComponent<ParticleScaler>();
            }

            _scaler.particleScale = scale;
            _scaler.alsoScaleGameobject = true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void show( bool isVisible )
        {
            if (_particles != null)
            {
                for (int i = 0; i < _particles.Length; ++i)
                {
                    ParticleSystem particle = _particles[i];
                    if (particle != null)
                    {
                        Renderer renderer = particle.GetComponent<Renderer>();
                        if (renderer != null)
                            renderer.enabled = isVisible;
                    }
                }
            }

            if ( _trailRenderer != null )
                _trailRenderer.enabled = isVisible;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private IEnumerator doPlayParticle()
        {
            if ( _particles == null )
                yield break;

            show( false );

            yield return null;

            show( true );

            for ( int i = 0; i < _particles.Length; ++i )
            {
                ParticleSystem particle = _particles[i];
                // Clear and Stop before Play make each system restart from empty, even if it was
                // still emitting from an earlier use.
                particle.Clear();
                particle.Stop();
                particle.Play();
            }

            if ( lifeTime > 0.0f )
            {
                yield return new WaitForSeconds(lifeTime);

                // A pooled instance that is not yet released goes back to its pool; otherwise the
                // object is destroyed.
                if ( isPooling() && !isReleased() )
                    release();
                else
                    Destroy( gameObject );
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private IEnumerator doPlayExtraParticle()
        {
            if (extraParticleDelay > 0.0f)
                yield return new WaitForSeconds(extraParticleDelay);

            if (cachedTransform == null)
                yield break;

            ObjectPool    pool  = ObjectPoolManager.getParticlePool(extraParticleName);
            if (pool != null)
            {
                Particle extraParticle = pool.acquire<Particle>();
                if (extraParticle != null)
                {
                    extraParticle.setPosition(cachedTransform.position);
                    extraParticle.setScale(_scale);
                    extraParticle.play();
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private IEnumerator enableTrailLater()
        {
            // A negative time means a previous call's -1 is still in place, so the saved value is
            // kept instead of overwriting it.
            if ( _trailRenderer.time >= 0.0f )
                _trailTime = _trailRenderer.time;
            float   trailTime = _trailTime;

            // The trail stays off with time -1 for two frames, then gets its saved time back.
            _trailRenderer.time    = -1.0f;
            _trailRenderer.enabled = false;

            yield return null;
            yield return null;

            _trailRenderer.time = trailTime;
            _trailRenderer.enabled = true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private IEnumerator doFollowTarget( bool shouldFollowRotation )
        {
            BaseEntity entity = null;

            // The entity is looked up only when death should end the effect; if it is null, death
            // is never checked.
            if (shouldReleaseWhenTargetIsDead)
                entity = _followingTarget.GetComponent<BaseEntity>();

            // When per-frame rotation is off, shouldFollowRotationOnce copies the target's
            // rotation a single time at the start.
            if (!shouldFollowRotation && shouldFollowRotationOnce)
                cachedTransform.rotation = _followingTarget.rotation;

            while (true)
            {
                // Unity's null check also catches a destroyed target, which releases the effect
                // instead of leaving it in place.
                if (_followingTarget == null)
                {
                    release();
                    yield break;
                }

                cachedTransform.position = _followingTarget.position + _targetOffset;

                if (shouldFollowRotation)
                    cachedTransform.rotation = _followingTarget.rotation;

                yield return null;

                // This check comes after the yield, so the effect still moves with the target
                // during the frame it dies. Entities marked isForGui never release it.
                if (shouldReleaseWhenTargetIsDead && entity != null && entity.isDead() && !entity.isForGui)
                {
                    release();
                    yield break;
                }
            }
        }
    }
}

/*
 * An abstract Particle base that keeps the caster, skill template and skill step template given to
 * start, so that subclasses can read them through protected properties.
 */
using UnityEngine;
using Object = UnityEngine.Object;

namespace Rs2 {
    public abstract class SkillParticle : Particle {
        private BaseEntity _caster;
        private SkillTemplate _skillTemplate;
        private SkillStepTemplate _skillStepTemplate;

        protected BaseEntity caster {
            get => _caster;
            set => _caster = value;
        }

        protected SkillTemplate skillTemplate {
            get => _skillTemplate;
            set => _skillTemplate = value;
        }

        protected SkillStepTemplate skillStepTemplate {
            get => _skillStepTemplate;
            set => _skillStepTemplate = value;
        }

        /// <summary>
        /// Stores all three arguments as given, with no null checks. An override that skips
        /// base.start leaves the properties at their earlier values.
        /// </summary>
        public virtual void start(BaseEntity caster, SkillTemplate skillTemplate, SkillStepTemplate skillStepTemplate) {
            this.caster              = caster;
            this.skillTemplate       = skillTemplate;
            this.skillStepTemplate   = skillStepTemplate;
        }
    }
}

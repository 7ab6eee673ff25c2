/*
 * Turns skill-step table rows and related skill data into typed objects. The SkillStepTemplate
 * constructor creates its buff and script lists first, then initialize() fills them through
 * DataTableUtil.initEffect and parses several '/'-separated text fields into float and enum
 * properties. SkillStepTable builds one template per row and keys it by the row's skill_step_code.
 * LimitedSkill is a plain holder. ScrollSkillEffect reads or writes its three fields on an sne
 * byte stream. SkillBlackoutInfo parses a skill's blackout field into timing values.
 */
using System.Collections.Generic;
using Schemas;
namespace Rs2 {
	public class SkillStepTemplate : BaseDataTemplate<skill_step_t> {
		private List<string> _casterEffectScripts;
		private List<string> _casteeEffectScripts;
		private List<BuffTemplate> _casterBuffs;
		private List<BuffTemplate> _casteeBuffs;
		/// <summary>
		/// Stays null when the row's castee_hit_effect is empty; selectCasteeHitEffect treats null
		/// as having no hit effect.
		/// </summary>
		private string[] _casteeHitEffects;

		public SkillStepTemplate(skill_step_t entry)
			: base(entry)
		{
			this._casterEffectScripts = new List<string>();
			this._casteeEffectScripts = new List<string>();
			this._casterBuffs = new List<BuffTemplate>();
			this._casteeBuffs = new List<BuffTemplate>();

			// initialize() must run after the four lists exist, because initEffect receives them
			// as targets to fill.
			this.initialize();
		}

		public DataCode.Value skillStepCode {
			get { return (DataCode.Value)this.entry.skill_step_code; }
		}

		/// <summary>
		/// Both stepGroupCode and step are worked out from skillStepCode by SkillStepCode on each
		/// read, so they are never stored.
		/// </summary>
		public uint stepGroupCode {
			get { return SkillStepCode.getStepGroupCode(this.skillStepCode); }
		}

		public int step {
			get { return SkillStepCode.getStep(this.skillStepCode); }
		}

		public SkillHitType.Value hitType {
			get { return (SkillHitType.Value)this.entry.hit_type; }
		}

		public SkillTargetType.Value targetType {
			get { return (SkillTargetType.Value)this.entry.target_type; }
		}

		public EffectApplyType.Value effectApplyType {
			get { return (EffectApplyType.Value)this.entry.effect_apply_type; }
		}

		public SkillProjectileType.Value projectileType {
			get { return (SkillProjectileType.Value)this.entry.projectile_type; }
		}

		/// <summary>
		/// These parsed settings are set only inside initialize(); each stays 0 or the enum default
		/// when its source field is empty or has too few '/'-parts.
		/// </summary>
		public float projectileSpeed { get; private set; }

		public float projectileDuration { get; private set; }

		public float projectileDelay { get; private set; }

		public float projectileAngleDelta { get; private set; }

		public float projectileBaseAngle { get; private set; }

		/// <summary>
		/// Keeps its default value unless aoe_range holds at least two parts, in which case
		/// initialize() sets it to Rectangle.
		/// </summary>
		public SkillAoeType.Value aoeType { get; private set; }

		public float aoeRangeX { get; private set; }

		public float aoeRangeZ { get; private set; }

		public CameraShakeCondition.Value shakeCondition { get; private set; }

		public float shakeAmount { get; private set; }

		public float shakeDuration { get; private set; }

		public float casterStiffenDelay { get; private set; }

		public float casterStiffenSpeed { get; private set; }

		public float casteeStiffenDelay { get; private set; }

		public float casteeStiffenSpeed { get; private set; }

		public List<string> casterEffectScripts {
			get { return _casterEffectScripts; }
		}

		public List<string> casteeEffectScripts {
			get { return _casteeEffectScripts; }
		}

		public List<BuffTemplate> casterBuffs {
			get { return _casterBuffs; }
		}

		public List<BuffTemplate> casteeBuffs {
			get { return _casteeBuffs; }
		}

		public SkillLevelRate casterSkillLevelRate { get; private set; }

		public SkillLevelRate casteeSkillLevelRate { get; private set; }

		/// <summary>
		/// Returns null when no hit effects were parsed and the single entry when there is one.
		/// Otherwise RandomUtil picks one, so "a/b" yields "a" or "b" on each call.
		/// </summary>
		public string selectCasteeHitEffect()
		{
			if (this._casteeHitEffects == null) {
				return null;
			}

			if (this._casteeHitEffects.Length == 1) {
				return this._casteeHitEffects[0];
			}

			return RandomUtil.selectRandomly(this._casteeHitEffects);
		}

		public bool isDotSkill()
		{
			return EffectApplyType.isDotSkill(this.effectApplyType);
		}

		public bool isAoeSkill()
		{
			return SkillHitType.isAoe(this.hitType);
		}

		public bool isPiercingSkill()
		{
			return SkillHitType.isPiercing(this.hitType);
		}

		public bool shouldPushBack()
		{
			// Any nonzero apply_pushback value counts as true.
			return this.entry.apply_pushback != 0;
		}

		/// <summary>
		/// Parses the '/'-separated row fields into typed settings. System.Convert.ToSingle uses
		/// the invariant culture, so '.' is the decimal mark whatever the device's locale is.
		/// </summary>
		private void initialize()
		{
			// Each caster effect code is handed the caster-side lists, and each castee code the
			// castee-side lists, so the two sides never share entries.
			DataTableUtil.initEffect(this.entry.caster_effect_code_1, this._casterBuffs, this._casterEffectScripts);
			DataTableUtil.initEffect(this.entry.caster_effect_code_2, this._casterBuffs, this._casterEffectScripts);
			DataTableUtil.initEffect(this.entry.caster_effect_code_3, this._casterBuffs, this._casterEffectScripts);

			DataTableUtil.initEffect(this.entry.castee_effect_code_1, this._casteeBuffs, this._casteeEffectScripts);
			DataTableUtil.initEffect(this.entry.castee_effect_code_2, this._casteeBuffs, this._casteeEffectScripts);
			DataTableUtil.initEffect(this.entry.castee_effect_code_3, this._casteeBuffs, this._casteeEffectScripts);
			DataTableUtil.initEffect(this.entry.castee_effect_code_4, this._casteeBuffs, this._casteeEffectScripts);

			// The caster side has three rate columns and the castee side has four, matching the
			// number of effect codes on each side.
			this.casterSkillLevelRate = new SkillLevelRate(
				this.entry.caster_effect_code_1_rate,
				this.entry.caster_effect_code_2_rate,
				this.entry.caster_effect_code_3_rate);

			this.casteeSkillLevelRate = new SkillLevelRate(
				this.entry.castee_effect_code_1_rate,
				this.entry.castee_effect_code_2_rate,
				this.entry.castee_effect_code_3_rate,
				this.entry.castee_effect_code_4_rate);

			if (string.IsNullOrEmpty(this.entry.castee_hit_effect) == false) {
				this._casteeHitEffects = this.entry.castee_hit_effect.Split('/');
			}

			// Parts are read by position: speed, duration, then delay. For example, "12.5/0.8"
			// sets speed 12.5 and duration 0.8, and delay stays 0.
			if (string.IsNullOrEmpty(this.entry.projectile_speed) == false) {
				string[] projectileSpeedParams = this.entry.projectile_speed.Split('/');
				if (projectileSpeedParams.Length >= 1) {
					this.projectileSpeed = System.Convert.ToSingle(projectileSpeedParams[0], System.Globalization.CultureInfo.InvariantCulture);
				}

				if (projectileSpeedParams.Length >= 2) {
					this.projectileDuration = System.Convert.ToSingle(projectileSpeedParams[1], System.Globalization.CultureInfo.InvariantCulture);
				}

				if (projectileSpeedParams.Length >= 3) {
					this.projectileDelay = System.Convert.ToSingle(projectileSpeedParams[2], System.Globalization.CultureInfo.InvariantCulture);
				}
			}

			// aoe_range is read only for hit types that SkillHitType.isAoe accepts. "3" sets only
			// aoeRangeX, while "3/5" also sets aoeRangeZ to 5 and marks the area as Rectangle.
			if (this.isAoeSkill()) {
				string[] aoeRangeParams = this.entry.aoe_range.Split('/');

				if (aoeRangeParams.Length >= 1) {
					this.aoeRangeX = System.Convert.ToSingle(aoeRangeParams[0], System.Globalization.CultureInfo.InvariantCulture);
				}

				if (aoeRangeParams.Length >= 2) {
					this.aoeRangeZ = System.Convert.ToSingle(aoeRangeParams[1], System.Globalization.CultureInfo.InvariantCulture);
					this.aoeType = SkillAoeType.Value.Rectangle;
				}
			}

			// caster_stiffen must hold two values, delay first and speed second; there is no
			// length check here as there is for projectile_speed.
			if (string.IsNullOrEmpty(this.entry.caster_stiffen) == false) {
				string[] stiffenParams = this.entry.caster_stiffen.Split('/');
				this.casterStiffenDelay = System.Convert.ToSingle(stiffenParams[0], System.Globalization.CultureInfo.InvariantCulture);
				this.casterStiffenSpeed = System.Convert.ToSingle(stiffenParams[1], System.Globalization.CultureInfo.InvariantCulture);
			}

			// castee_stiffen uses the same two-part layout as caster_stiffen.
			if (string.IsNullOrEmpty(this.entry.castee_stiffen) == false) {
				string[] stiffenParams = this.entry.castee_stiffen.Split('/');
				this.casteeStiffenDelay = System.Convert.ToSingle(stiffenParams[0], System.Globalization.CultureInfo.InvariantCulture);
				this.casteeStiffenSpeed = System.Convert.ToSingle(stiffenParams[1], System.Globalization.CultureInfo.InvariantCulture);
			}

			// The first part is the shake condition as a byte. Amount and duration, parts two and
			// three, are read only when CameraShakeCondition.shouldShake accepts that condition,
			// so otherwise they can be absent. With a shaking condition, ".../0.3/0.5" gives
			// amount 0.3 and duration 0.5.
			if (string.IsNullOrEmpty(this.entry.camera_shaking) == false) {
				string[] cameraShakeParams = this.entry.camera_shaking.Split('/');

				this.shakeCondition = (CameraShakeCondition.Value)System.Convert.ToByte(cameraShakeParams[0]);
				if (CameraShakeCondition.shouldShake(this.shakeCondition)) {
					this.shakeAmount = System.Convert.ToSingle(cameraShakeParams[1], System.Globalization.CultureInfo.InvariantCulture);
					this.shakeDuration = System.Convert.ToSingle(cameraShakeParams[2], System.Globalization.CultureInfo.InvariantCulture);
				}
			}

			// The first part is the angle delta and the optional second part is the base angle.
			if (string.IsNullOrEmpty(this.entry.projectile_angle) == false) {
				string[] projectileAngleParams = this.entry.projectile_angle.Split('/');
				if (projectileAngleParams.Length >= 1) {
					this.projectileAngleDelta = System.Convert.ToSingle(projectileAngleParams[0], System.Globalization.CultureInfo.InvariantCulture);
				}

				if (projectileAngleParams.Length >= 2) {
					this.projectileBaseAngle = System.Convert.ToSingle(projectileAngleParams[1], System.Globalization.CultureInfo.InvariantCulture);
				}
			}
		}
	}

	[Beebyte.Obfuscator.Skip]
	public class SkillStepTable : DataTableByDataCode<SkillStepTable, SkillStepTemplate> {
		/// <summary>
		/// The capacity comes from the row count, or 0 when the array is null; a null array then
		/// leaves the table empty.
		/// </summary>
		public SkillStepTable(Schemas.skill_step_table table)
			: base(table.skill_step_template?.Length ?? 0) {
			if (table.skill_step_template == null)
				return;

			foreach (var entry in table.skill_step_template) {
				add(entry.skill_step_code, new SkillStepTemplate(entry));
			}
		}
	}

	/// <summary>
	/// The constructor sets only the limit and skill type, so isAvailable starts false and
	/// skillIndex starts at 0 until a caller assigns them.
	/// </summary>
	public class LimitedSkill {
		public SkillLimitType limitType;
		public float limitValue;
		public bool isAvailable;
		public int skillIndex;
		public SkillType.Value skillType;

		public LimitedSkill(SkillLimitType limitType, float limitValue, SkillType.Value skillType)
		{
			this.limitType = limitType;
			this.limitValue = limitValue;
			this.skillType = skillType;
		}
	}

	public class ScrollSkillEffect : sne.IStreamable {
		/// <summary>
		/// One shared instance is created by the static constructor with default field values.
		/// Because it is a public static field, any change to it is seen by every holder.
		/// </summary>
		public static ScrollSkillEffect empty;

		public ScrollSkillEffectType effectType;
		public int usedScrollCount;
		public float scrollEffectRate;

		public ScrollSkillEffect()
		{
		}

		/// <summary>
		/// The wire layout is the effect type as one byte, the used scroll count as one byte, then
		/// a single-precision float. Reading and writing must keep this same order. On write, the
		/// count is cast to a byte and keeps only its low 8 bits, so 300 goes out as 44.
		/// </summary>
		public virtual void serialize(sne.ByteStream stream)
		{
			if (stream.isInput()) {
				sne.InputStream inputStream = stream as sne.InputStream;

				this.effectType = (ScrollSkillEffectType)inputStream.readByte();
				this.usedScrollCount = inputStream.readByte();
				this.scrollEffectRate = inputStream.readSingle();
			} else {
				sne.OutputStream outputStream = stream as sne.OutputStream;

				outputStream.write((byte)this.effectType);
				outputStream.write((byte)this.usedScrollCount);
				outputStream.write(this.scrollEffectRate);
			}
		}

		static ScrollSkillEffect()
		{
			ScrollSkillEffect.empty = new ScrollSkillEffect();
		}
	}

	public struct SkillBlackoutInfo {
		public float delay;
		public float duration;
		public float maxFadeoutTime;

		/// <summary>
		/// Parts are delay, duration and an optional maximum fade-out time. For example, "0.2/1.5"
		/// gives delay 0.2, duration 1.5 and fade-out 0. An empty field sets all three to 0.
		/// </summary>
		public SkillBlackoutInfo(SkillTemplate skillTemplate)
		{
			if (string.IsNullOrEmpty(skillTemplate.entry.blackout) == false) {
				string[] blackoutArray = skillTemplate.entry.blackout.Split('/');

				this.delay = System.Convert.ToSingle(blackoutArray[0], System.Globalization.CultureInfo.InvariantCulture);
				this.duration = System.Convert.ToSingle(blackoutArray[1], System.Globalization.CultureInfo.InvariantCulture);
				if (blackoutArray.Length > 2) {
					this.maxFadeoutTime = System.Convert.ToSingle(blackoutArray[2], System.Globalization.CultureInfo.InvariantCulture);
				} else {
					this.maxFadeoutTime = 0f;
				}
			} else {
				this.delay = 0f;
				this.duration = 0f;
				this.maxFadeoutTime = 0f;
			}
		}

		/// <summary>
		/// Only a positive delay counts as valid, so a blackout whose delay is 0 is treated as
		/// absent even when its duration is set.
		/// </summary>
		public bool isValid()
		{
			return this.delay > 0f;
		}
	}
}

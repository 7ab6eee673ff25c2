/*
 * Wraps one tutorial_t row and turns its raw columns into typed data. Category and order are
 * derived from the tutorial code through TutorialCode, and getTutorialStep assembles a
 * TutorialStep from four groups of fields. Several string columns hold lists, with '/' between
 * items and ',' between vector components. Private helpers parse these lists and give zero or null
 * for empty text.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using Schemas;

namespace Rs2
{
	public partial class TutorialTemplate : BaseDataTemplate<tutorial_t>
	{
		public TutorialTemplate (tutorial_t entry)
			:base(entry)
		{
		}

		public DataCode.Value tutorialCode {
			get { return (DataCode.Value)entry.tutorial_code; }
		}

		/// <summary>
		/// Category and order are recomputed from the tutorial code on every read; TutorialTable
		/// uses order as its index key and category as a filter.
		/// </summary>
		public int category {
			get { return TutorialCode.getCategory((DataCode.Value)entry.tutorial_code); }
		}

		public int order {
			get { return TutorialCode.getOrder((DataCode.Value)entry.tutorial_code); }
		}

		public DataCode.Value outputDataCode {
			get { return (DataCode.Value)entry.output_data_code; }
		}

		/// <summary>
		/// Each call builds new input, guide, common and popup data objects from the row's columns.
		/// </summary>
		public TutorialStep getTutorialStep()
		{
			TutorialStep step = new TutorialStep();
			step.inputData	 = getInputData();
			step.guideData	 = getGuideData();
			step.commonData	 = getCommonData();
			step.popupData	 = getPopupData();
			
			return step;
		}

		/// <summary>
		/// Splits input_data_codes on '/' and converts each part with Convert.ToUInt64, so "12/34"
		/// gives two codes; a non-numeric part throws.
		/// </summary>
		public DataCode.Value[] getInputDataCodes()
		{
			string[] dataCodes = null;
			List<DataCode.Value>		valueCodes = null;

			// valueCodes is still null at this point, so an empty or null column returns null
			// rather than an empty array.
			if (string.IsNullOrEmpty(entry.input_data_codes)) return valueCodes == null ? null : valueCodes.ToArray();

			dataCodes = entry.input_data_codes.Split(new[] { '/' });
			valueCodes = new List<DataCode.Value>();

			for (int i = 0; i < dataCodes.Length; i++)
			{
				valueCodes.Add((DataCode.Value)Convert.ToUInt64(dataCodes[i]));
			}
			return valueCodes == null ? null : valueCodes.ToArray();
		}

		TutorialCommonData getCommonData()
		{
			TutorialCommonData result = new TutorialCommonData();

			result.stepName					= entry.step_name;
			result.displayType				= (TutorialDisplayType)entry.display_type;
			// Numeric flag columns become booleans by testing for non-zero, here and in the other
			// 0 != assignments below.
			result.enablePause				= 0 != entry.pause;
			result.limitedInputToMove		= 0 != entry.input_limit_to_move;
			result.limitedInputToGUI		= 0 != entry.input_limit_to_gui;
			result.inputType				= (TutorialInputType)entry.input_type;
			result.savePoint				= 0 != entry.save_point;
			result.openTargetGateName		= entry.target_gate;
			result.lauchTargetWaveName		= entry.target_wave;
			result.requiredObject			= entry.required_object;
			result.callTargetPath			= entry.call_target_object;
			result.function					= entry.call_func;
			result.showSkipBtn				= 0 != entry.show_skip_btn;
			result.messageTime				= entry.message_time;
			result.lifeTime					= entry.life_time;
			result.eventDialogID			= entry.dialog_id;
			result.dragTargetCompName		= entry.drag_component;
			result.activateGuiStep			= entry.active_gui_step;

			return result;
		}

		TutorialPopupData getPopupData()
		{
			TutorialPopupData result = new TutorialPopupData();

			result.arrowType				= (TutorialArrowType)entry.arrow_type;
			result.arrowSize				= (int)entry.arrow_size;
			result.popupPos					= (TutorialPopupPositionType)entry.popup_position_type;
			result.targetWidgetPath			= entry.target_widget_name;

			// An empty widget_size leaves widgetSize at Vector2.zero.
			convertToVector(entry.widget_size, out result.widgetSize);

			return result;
		}

		TutorialInputData getInputData()
		{
			TutorialInputData result		= new TutorialInputData();
			result.inputPosType				= (TutorialInput.InputPosType)entry.input_indicator_pos_type;
			result.inputDisplayDuration		= entry.indicator_show_delay;
			result.indicatorFlipType		= (UIBasicSprite.Flip)entry.input_indicator_flip;
			// The delay flag is set only when indicator_show_delay is positive; the same value
			// also serves as the display duration.
			result.applyInputDelay			= 0.0f < entry.indicator_show_delay;

			// inputPositionOffsets stays null when input_indicator_offset is empty.
			convertToVectors(entry.input_indicator_offset, out result.inputPositionOffsets);

			return result;
		}

		TutorialGuideData getGuideData()
		{
			TutorialGuideData result		= new TutorialGuideData();
			// "a/b" gives {"a","b"}; Split keeps empty entries, so "a//b" gives three names with
			// an empty middle one, and an empty column leaves textureNames null.
			convertToNameArray(entry.guide_textures, out result.textureNames);
			return result;
		}

		/// <summary>
		/// Parses one "x,y" pair; an empty field gives zero.
		/// </summary>
		void convertToVector(string strVector, out UnityEngine.Vector2 vector)
		{
			if (string.IsNullOrEmpty(strVector))
			{
				vector = UnityEngine.Vector2.zero;
				return;
			}

			string[] pos = strVector.Split(new char[] { ',' });
			// Only the first two parts are read, so "1.5,2,9" gives (1.5, 2); a lone number has no
			// second part and throws. '.' is the decimal separator under the invariant culture.
			vector = new UnityEngine.Vector2(float.Parse(pos[0], CultureInfo.InvariantCulture), float.Parse(pos[1], CultureInfo.InvariantCulture));
		}

		/// <summary>
		/// Parses "x,y[,z]" groups separated by '/', e.g. "1,2/3,4,5" gives (1,2,0) and (3,4,5); z
		/// defaults to 0. A group with fewer than two numbers throws, and numbers are parsed with
		/// the invariant culture, so '.' is the decimal separator.
		/// </summary>
		void convertToVectors(string strVectors, out UnityEngine.Vector3[] vectors)
		{
			if (string.IsNullOrEmpty(strVectors))
			{
				vectors = null;
				return;
			}

			string[] devideStrings = strVectors.Split(new char[] {'/'});
			List<UnityEngine.Vector3> temp = new List<UnityEngine.Vector3>();

			float x, y, z;

			for (int i = 0; i < devideStrings.Length; i++)
			{
				string[] pos = devideStrings[i].Split(new char[] { ',' });

				x = float.Parse(pos[0], CultureInfo.InvariantCulture);
				y = float.Parse(pos[1], CultureInfo.InvariantCulture);
				z = pos.Length < 3 ? 0.0f : float.Parse(pos[2], CultureInfo.InvariantCulture);

				temp.Add(new UnityEngine.Vector3(x, y, z));
			}

			vectors = temp.ToArray();
		}

		void convertToNameArray(string textures, out string[] names)
		{
			if (string.IsNullOrEmpty(textures))
			{
				names = null;
				return;
			}

			string[] devideStrings = textures.Split(new char[] {'/'});
			List<string> namelist = new List<string>();

			for (int i = 0; i < devideStrings.Length; i++)
			{
				namelist.Add(devideStrings[i]);
			}

			names = namelist.ToArray();
		}

	}
}

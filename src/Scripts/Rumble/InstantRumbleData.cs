/*
 * Describes a one-shot rumble and a ScriptableObject that fires it. InstantRumbleProperties can
 * hold a time-based trail of curves, a list of bnvib resource names, or a constant vibration
 * value, together with a duration and a strength multiplier. InstantRumbleData sends these to
 * RumbleListenerManager either globally or radially from an origin, and draws the radial ranges as
 * gizmos.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Dandara.Rumble
{
	[System.Serializable]
	public class InstantRumbleProperties
	{
		public bool hasPriority = false;

		[Space]
		public InstantRumbleRewiredProperties ifNotSwitch;


		[Space]
		public VibrationValueTrail vibrationValueTrail;

		[Space]
		public VibrationValueSerialized constant;
		public float strengthMultiplier = 1f;

		[Space]
		public List<string> bnvibResourceNames = new List<string> (1); 
		public RumbleListener.InstantRumbleDurationProperties constantDuration = RumbleListener.InstantRumbleDurationProperties.Make ();

		public string randomResourceName
		{
			// Random.Range with ints excludes the upper bound, so any index can be picked. An
			// empty list gives index 0 and the list access throws.
			get { return bnvibResourceNames [Random.Range (0, bnvibResourceNames.Count)]; }
		}

		public InstantRumbleProperties()
		{
		}

		public InstantRumbleProperties(VibrationValueSerialized value)
		{
			constant = value;
		}

		/// <summary>
		/// Replaces the default list with one holding just this name.
		/// </summary>
		public InstantRumbleProperties(string bnvib)
		{
			bnvibResourceNames = new List<string> { bnvib };
		}

		/// <summary>
		/// Describes the active source in this order: the trail if useTrail is set, then the bnvib
		/// names if any exist, then the constant value.
		/// </summary>
		public override string ToString()
		{
			var zeValue = "";
			if (vibrationValueTrail.IsValid())
				zeValue = string.Format("Trail with duration {0}", vibrationValueTrail.duration);
			else if (bnvibResourceNames != null && bnvibResourceNames.Count > 0)
				zeValue = string.Format("Bnvibs '{0}'", GetStringOfBnvibs());
			else
				zeValue = constant.ToString();

			return string.Format("Value: {0} * [{1}], duration: {2}. If not switch {3}.",
				strengthMultiplier, zeValue, constantDuration, ifNotSwitch);
		}

		private string GetStringOfBnvibs()
		{
			string commaedList = "(";
			foreach (var item in bnvibResourceNames)
			{
				commaedList += item + ", ";
			}
			commaedList += ")";

			return commaedList;
		}

		[System.Serializable]
		public class VibrationValueTrail
		{
			/// <summary>
			/// Default curve levels: each default frequency is offset by 80 or 40 and divided by
			/// 1200 or 600, so the frequency curves start flat at the default frequency.
			/// </summary>
			private static float highResonantValue = (VibrationValueSerialized.FrequencyHighDefault-80f)/1200f;
			private static float lowResonantValue = (VibrationValueSerialized.FrequencyLowDefault-40f)/600f;

			public bool useTrail;
			public float duration;
			public bool useRandom;

			public AnimationCurve amplitudeHigh = AnimationCurve.Linear(0, 0f, 1f, 0f);
			public AnimationCurve frequencyHigh = AnimationCurve.Linear(0, highResonantValue, 1f, highResonantValue);
			public AnimationCurve amplitudeLow = AnimationCurve.Linear(0, 0f, 1f, 0f);
			public AnimationCurve frequencyLow = AnimationCurve.Linear(0, lowResonantValue, 1f, lowResonantValue);

			public AnimationCurve randomAmplitudeHigh = AnimationCurve.Linear(0, 0f, 1f, 0f);
			public AnimationCurve randomFrequencyHigh = AnimationCurve.Linear(0, 0f, 1f, 0f);
			public AnimationCurve randomAmplitudeLow = AnimationCurve.Linear(0, 0f, 1f, 0f);
			public AnimationCurve randomFrequencyLow = AnimationCurve.Linear(0, 0f, 1f, 0f);

			public float GetTotalTime()
			{
				return duration;
			}

			/// <summary>
			/// A trail counts only when useTrail is set; the duration isn't checked.
			/// </summary>
			public bool IsValid()
			{
				return useTrail;
			}
		}
	}

	public class InstantRumbleData : ScriptableObject
	{
		public bool locationDoesntMatter = false;
		public bool useCustomRadialProperties;

		[Space]
		public InstantRumbleProperties rumble;

		public RumbleListenerManager.RadialRumbleProperties customRadialProperties;

		/// <summary>
		/// Custom radial properties win when enabled; otherwise the manager's default radius is
		/// drawn, and nothing is drawn when there is no manager.
		/// </summary>
		public void DrawGizmos(Transform origin)
		{
			Color gizmoColor = Color.red;
			gizmoColor.a = 0.5f;
			if (useCustomRadialProperties)
			{
				DrawGizmosProperties(origin, customRadialProperties);
			}
			else if (Singleton<RumbleListenerManager>.instance)
			{
				DrawGizmosProperties(origin, Singleton<RumbleListenerManager>.instance.DefaultRadial);
			}
		}

		private void DrawGizmosProperties(Transform origin, RumbleListenerManager.RadialRumbleProperties prop)
		{
			Gizmos.DrawWireSphere(origin.position, prop.minDistance);
			Gizmos.DrawWireSphere(origin.position, prop.maxDistance);
		}

		public void Rumble()
		{
			Singleton<RumbleListenerManager>.instance.RumbleAll(rumble);
		}

		/// <summary>
		/// Does nothing without a manager. locationDoesntMatter wins over the radial settings and
		/// rumbles every listener; otherwise the custom or the default radial falloff is used.
		/// </summary>
		public void Rumble(Transform origin)
		{
			if (Singleton<RumbleListenerManager>.instance == null)
				return;

			if (locationDoesntMatter)
			{
				Singleton<RumbleListenerManager>.instance.RumbleAll(rumble);
			}
			else if (useCustomRadialProperties)
			{
				Singleton<RumbleListenerManager>.instance.RumbleRadial(origin, rumble, customRadialProperties);
			}
			else
			{
				Singleton<RumbleListenerManager>.instance.RumbleRadial(origin, rumble);
			}
		}
	}
}

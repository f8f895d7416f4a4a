/*
 * Holds an ability's serialized settings and turns them into description data: casting triggers,
 * targeting, timing, property names, visual and audio assets, derived abilities and lists of
 * effect modules. GetDescriptionValues packs the core numbers and every module's values into one
 * fixed float array. GetDescriptionInfo logs the same numbers under matching indices, with a
 * heading for each module. Both walk the modules in the same order (DPS, lifesteal, heal, mods,
 * reward, status, attack target) with one running offset that starts at 10. So a printed index
 * names the array slot for indices below 30.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using SoltaVex.Citizens;
using SoltaVex.Citizens.Enums;
using UnityEngine;

namespace SoltaVex.Citizens
{
	/// <summary>
	/// Serializable so Unity can store it inside an asset and show its fields in the inspector.
	/// </summary>
	[System.Serializable]
    public class AbilityProperties
    {
	    [SerializeField] private string Info = "Universal Ability Information";
        public List<string> KeyWords;
        public bool IsTickAbility;
        public float TickRateInSeconds;
        public AbilityType Type;

        public bool CastOnAttack; 
        public bool CastOnFlagKill;
        public bool CastOnSubunitKill;
        /// <summary>
        /// Chance from 0 to 1; GetDescriptionValues reports it as a percentage, so 0.25 becomes 25.
        /// </summary>
        [Range(0f, 1f)] public float CastChance = 1f;

        public bool IsTargetable;
        public SoltaVex.Citizens.Enums.CastTarget PrimaryTargetCast;
        public float CastRange;
        public float CastRangeEffect;

        public float CooldownSeconds;
        public float CastDuration;

        public string EnabledProp;
        public string CastEnabledProp;
        public string ActivateProp;

        public AbilityVisualEffect VisualEffect;

        public bool ResetCooldownOnFailCast = true;
        public bool CastOnEnable = true;
        public AudioClip GlobalCastAudio;
        public AudioClip LocalCastAudio;

        #region DERIVED ABILITY // ABILITIES TRIGGERED FROM OTHER ABILITIES

        public bool CastOnAdd;   // EXECUTE THIS ABILITY WHEN COMBINED WITH OTHER ABILITY
        public List<ScriptableAbility> AddOnActivation; // EXECUTE ABILITIES WHEN THIS ABILITY CASTS

        #endregion
        #region MODULES
            
        /// <summary>
        /// Module lists start empty, so a freshly built instance can loop over them without null
        /// checks; each module type supplies GetValues and GetValuesDescr.
        /// </summary>
        public List<DpsData> DpsDatas = new List<DpsData>();
        public List<LifestealData> LifestealDatas = new List<LifestealData>();
        public List<StatusData> StatusDatas = new List<StatusData>();
        public List<AttackTargetData> AttackTargetDatas = new List<AttackTargetData>();
        public List<AreaHealthData> AreaHealDatas = new List<AreaHealthData>();
        public List<ModData> ModDatas = new List<ModData>();
        public List<RewardData> RewardDatas = new List<RewardData>();
        public List<SummonData> SummonDatas = new List<SummonData>();
        #endregion

        /// <summary>
        /// Returns a 30-slot array: slots 0 to 5 hold the core fields, 6 to 9 stay zero, and module
        /// values fill slots from 10 onward in list order. Example: two DPS entries with 3 values
        /// each fill 10 to 15, so the first lifesteal value lands in 16.
        /// </summary>
        public float[] GetDescriptionValues() 
        {
            float[] returnArray = new float[30];

            returnArray[0] = CooldownSeconds;
            returnArray[1] = CastDuration;
            returnArray[2] = CastRange;
            returnArray[3] = CastRangeEffect;
            returnArray[4] = TickRateInSeconds;
            returnArray[5] = CastChance * 100;

            // Module values start at 10, leaving slots 6 to 9 at zero.
            var offset = 10;


            // DPS
            foreach (var data in DpsDatas)
            {
	            var values = data.GetValues();

	            foreach (float value in values)
	            {
		            // Once the array is full the inner loop stops; the outer loops still run, but
		            // each later module breaks at once, so values beyond slot 29 are dropped
		            // without notice.
		            if (offset >= returnArray.Count())
			            break;

		            returnArray[offset] = value;
		            offset++;
	            }
            }

            // LS
            foreach (var data in LifestealDatas)
            {
	            var values = data.GetValues();

		        foreach (float value in values)
		        {
			        if (offset >= returnArray.Count())
				        break;

			        returnArray[offset] = value;
			        offset++;
		        }
            }

			// HEAL
            foreach (var data in AreaHealDatas)
            {
	            var values = data.GetValues();

	            foreach (float value in values)
	            {
		            if(offset >= returnArray.Count()) 
			            break;

		            returnArray[offset] = value;
		            offset++;
	            }
            }

			// MODS
            foreach (var data in ModDatas)
            {
	            var values = data.GetValues();

		        foreach (float value in values)
		        {
			        if (offset >= returnArray.Count())
				        break;

			        returnArray[offset] = value;
			        offset++;
		        }
            }

            // REWARD
            foreach (var data in RewardDatas)
            {
	            var values = data.GetValues();

		        foreach (float value in values)
		        {
			        if (offset >= returnArray.Count())
				        break;

			        returnArray[offset] = value;
			        offset++;
		        }
            }

            // STATUS
            foreach (var data in StatusDatas)
            {
	            var values = data.GetValues();

		        foreach (float value in values)
		        {
			        if (offset >= returnArray.Count())
				        break;

			        returnArray[offset] = value;
			        offset++;
		        }
            }
            // Attack target values come last, so they are the first to be lost when earlier
            // modules fill the array.
            foreach (var data in AttackTargetDatas)
            {
	            var values = data.GetValues();

	            foreach (float value in values)
	            {
		            if (offset >= returnArray.Count())
			            break;

		            returnArray[offset] = value;
		            offset++;
	            }
            }

            return returnArray;
        }

        /// <summary>
        /// Builds a numbered listing of the same values and writes it to the Unity console rather
        /// than returning it; each module gets a heading numbered from zero within its own type.
        /// </summary>
        public void GetDescriptionInfo()
        {
            StringBuilder builder = new StringBuilder();
           
            builder.AppendLine(" === ABILITY DESCRIPTION ===");
            
            builder.AppendLine("0: Cooldown: " + CooldownSeconds);
            builder.AppendLine("1: Cast Duration: " + CastDuration);
            builder.AppendLine("2: Cast Range: " + CastRange);
            builder.AppendLine("3: Cast Range Effect: " + CastRangeEffect);
            builder.AppendLine("4: TickRateInSeconds: " + TickRateInSeconds);
            builder.AppendLine("5: CastChance: " + CastChance * 100);


            // Offset runs on across all modules in the same order as GetDescriptionValues, so
            // printed numbers match array slots; count restarts for each module type and only
            // numbers the headings.
            var offset = 10;
            int count = 0;

            foreach (var data in DpsDatas)
            {
	            builder.AppendLine();
	            builder.AppendLine("=== DPS DATA " + count + " ===");


	            float[] values = data.GetValues();
	            // Descriptions are indexed by the values' length, so GetValuesDescr must return at
	            // least as many entries as GetValues, or the lookup throws
	            // IndexOutOfRangeException.
	            string[] descr = data.GetValuesDescr();
	            
	            for (int i = 0; i < values.Length; i++)
	            {
		            // The description is joined to the value with no separator, so any colon or
		            // spacing has to be part of the description string itself.
		            builder.AppendLine(offset + ": " + descr[i] + values[i]);
		            offset++;
	            }

	            count++;
            }

            count = 0;

            foreach (var data in LifestealDatas)
            {
	            builder.AppendLine();
	            builder.AppendLine("=== LIFESTEAL DATA " + count + " ===");

	            float[] values = data.GetValues();
	            string[] descr = data.GetValuesDescr();

	            for (int i = 0; i < values.Length; i++)
	            {
		            builder.AppendLine(offset + ": " + descr[i] + values[i]);
		            offset++;
	            }

	            count++;
            }

            count = 0;

            foreach (var data in AreaHealDatas)
            {
	            builder.AppendLine();
				builder.AppendLine("=== HEAL DATA " + count + " ===");

	            float[] values = data.GetValues();
	            string[] descr = data.GetValuesDescr();

	            for (int i = 0; i < values.Length; i++)
	            {
		            builder.AppendLine(offset + ": " + descr[i] + values[i]);
		            offset++;
	            }

	            count++;
            }

            count = 0;

            foreach (var data in ModDatas)
            {
	            builder.AppendLine();
	            builder.AppendLine("=== MOFIDIERS DATA " + count + " ===");

	            float[] values = data.GetValues();
	            string[] descr = data.GetValuesDescr();

	            for (int i = 0; i < values.Length; i++)
	            {
		            builder.AppendLine(offset + ": " + descr[i] + values[i]);
		            offset++;
	            }

	            count++;
            }

            count = 0;

            foreach (var data in RewardDatas)
            {
	            builder.AppendLine();
	            builder.AppendLine("=== REWARDS DATA " + count + " === ");

	            float[] values = data.GetValues();
	            string[] descr = data.GetValuesDescr();

	            for (int i = 0; i < values.Length; i++)
	            {
		            builder.AppendLine(offset + ": " + descr[i] + values[i]);
		            offset++;
	            }

	            count++;
            }

            count = 0;

            foreach (var data in StatusDatas)
            {
	            builder.AppendLine();
				builder.AppendLine("=== STAUS DATA " + count + " === ");

	            float[] values = data.GetValues();
	            string[] descr = data.GetValuesDescr();

	            for (int i = 0; i < values.Length; i++)
	            {
		            builder.AppendLine(offset + ": " + descr[i] + values[i]);
		            offset++;
	            }
		            

	            count++;
            }

            count = 0;

            foreach (var data in AttackTargetDatas)
            {
				builder.AppendLine();
				builder.AppendLine("=== CROWD CONTROLL DATA " + count + " === ");

	            float[] values = data.GetValues();
	            string[] descr = data.GetValuesDescr();

	            for (int i = 0; i < values.Length; i++)
	            {
		            builder.AppendLine(offset + ": " + descr[i] + values[i]);
		            offset++;
	            }

	            count++;
            }

            // Debug.Log prints the builder through its ToString, giving the whole listing as one
            // console entry.
            Debug.Log(builder);
        }
    }
}

/*
 * Holds a flag's attack and defence damage modifiers and its keyword lists, and formats them as
 * localized display text. The output is a comma-separated tag line, plus three parallel column
 * strings of names, icon tags and percentages with one row per modifier.
 */
using System;
using System.Collections.Generic;
using SoltaVex.Citizens.LocalizationSystem;
using SoltaVex.Citizens.Troops;

namespace SoltaVex.Citizens
{
    [System.Serializable]
    public class FlagInfo
    {
        public List<DamageOutputModifier> DefModifiers = new List<DamageOutputModifier>();
        public List<DamageOutputModifier> AttackModifiers = new List<DamageOutputModifier>();
        public List<String> AllKeywords = new List<String>();
        public List<String> UnitKeywords = new List<string>();
        public List<String> AbilityKeywords = new List<String>();

        /// <summary>
        /// Joins the localized AllKeywords with ", " and trims the trailing separator: keywords A
        /// and B build "A, B, " and return "A, B".
        /// </summary>
        public String GetTags()
        {
            String s="";

            foreach (var keyword in AllKeywords)
            {
                s += LocalizationManager.instance.GetText(keyword);
                s += ", ";
            }

            // Each keyword appends at least two characters, so a length below 2 means the list was
            // empty and "" is returned.
            if (s.Length < 2)
            {
                return s;
            }

            return s.Substring(0, s.Length - 2);
        }
        /// <summary>
        /// Attack rows come first, then defence rows. Every row in all three strings ends with a
        /// newline so the columns line up side by side; sprite 5 marks attack and sprite 6 marks
        /// defence.
        /// </summary>
        public Tuple<String, String, String> GetMods()
        {
            String modnames = "";
            String modicons = "";
            String modamount = "";
            
            
            foreach (var mod in AttackModifiers )
            {
                modnames += (LocalizationManager.instance.GetText(mod.Keyword) + "\n");
                modicons += " <sprite=5> \n";
                modamount += mod.Percentage.ToString() + "% \n";
            }

            foreach (var mod in DefModifiers )
            {
                modnames += (LocalizationManager.instance.GetText(mod.Keyword) + "\n");
                modicons += " <sprite=6> \n";
                modamount += mod.Percentage.ToString() + "% \n";
            }

            return new Tuple<string, string, string>(modnames, modicons, modamount);
        }
        /// <summary>
        /// Same rows as GetMods, limited to AttackModifiers.
        /// </summary>
        public Tuple<String, String, String> GetAttackMods()
        {
            String modnames = "";
            String modicons = "";
            String modamount = "";
            
            
            foreach (var mod in AttackModifiers )
            {
                modnames += (LocalizationManager.instance.GetText(mod.Keyword) + "\n");
                modicons += " <sprite=5> \n";
                modamount += mod.Percentage.ToString() + "% \n";
            }
            
            return new Tuple<string, string, string>(modnames, modicons, modamount);
        }
        /// <summary>
        /// Same rows as GetMods, limited to DefModifiers.
        /// </summary>
        public Tuple<String, String, String> GetDefMods()
        {
            String modnames = "";
            String modicons = "";
            String modamount = "";
            

            foreach (var mod in DefModifiers )
            {
                modnames += (LocalizationManager.instance.GetText(mod.Keyword) + "\n");
                modicons += " <sprite=6> \n";
                modamount += mod.Percentage.ToString() + "% \n";
            }

            return new Tuple<string, string, string>(modnames, modicons, modamount);
        }
    }
}

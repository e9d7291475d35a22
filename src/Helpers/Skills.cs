/*
 * Resolves skill names typed by users into skill types and reads or adjusts a user's skills and
 * specialty points. Name matching works against a list of skill items captured once, using
 * case-insensitive substring search; when the input plus "skill" equals a type name exactly, that
 * exact type wins over the first substring hit. IsMultipleSkill and IsMultipleNotLiteralSkill let
 * callers detect inputs that match several skills with no exact match.
 */
using System.Text.RegularExpressions;
using System;
using System.Collections.Generic;
using System.Linq;
using Eco.Core.Controller;
using Eco.Gameplay.Items;
using Eco.Gameplay.Players;
using Eco.Gameplay.Skills;
using Eco.Shared.Localization;

namespace ZenteZo.Helpers
{
    class Skills
    {
        /// <summary>
        /// Evaluated once when the class is first initialized, so the list reflects the items known
        /// at that moment.
        /// </summary>
        public static readonly List<Item> allSkillsAsItem = Item.AllItems.Where(i => i.Group == "Skills").ToList();
        // Public:
        // **********************************
        public static List<Type> allSkillsAsType = new List<Type>();
        public static List<Skill> allSkills = new List<Skill>();

        // Functions:
        // **********************************

        public static string FormatSkillName (string skillName)
        {
            // Removes every whitespace character, so "Some Skill Name" becomes "SomeSkillName".
            return Regex.Replace(skillName, @"\s", "");
        }

        public static bool ExistsSkill (string skillName)
        {
            // Substring match on type names, so a fragment matches any skill type whose name
            // contains it.
            var foundMatch = allSkillsAsItem.Find(s => s.Type.Name.Contains(skillName, StringComparison.OrdinalIgnoreCase));
            if (foundMatch != null)
            {
                if (foundMatch.Type != null)
                {
                    return true;
                }
                return false;
            }
            return false;
        }

        public static Type GetMatchSkillAsType (string skillName)
        {
            if (ExistsSkill(skillName))
            {
                var foundMatch = FindSkillAsType(skillName);
                if (foundMatch != null)
                {
                    // Example: input "Foo" could first substring-match "FooBarSkill", but if
                    // "FooSkill" exists that exact type is returned instead.
                    if(IsLiteralSkill(skillName))
                    {
                        var literalMatch = GetLiteralSkillType(skillName);
                        return literalMatch;
                    }
                    return foundMatch;
                }
                return null;
            }
            return null;
        }

        public static Type FindSkillAsType(string skillName)
        {
            if (ExistsSkill(skillName))
            {
                return allSkillsAsItem.Find(s => s.Type.Name.Contains(skillName, StringComparison.OrdinalIgnoreCase)).Type;
            }
            return null;
        }

        public static Type GetLiteralSkillType(string skill)
        {
            string adaptedString = Shortcuts.Text.Con(skill, "skill");
            if (IsLiteralSkill(skill))
            {
                // IsLiteralSkill has just confirmed a match exists, so FirstOrDefault does not
                // yield null here.
                var matchedLiteralSkill = allSkillsAsItem.FirstOrDefault(l => l.Type.Name.ToString().Equals(adaptedString, StringComparison.OrdinalIgnoreCase));
                return matchedLiteralSkill.Type;
            }
            return null;
        }

        public static List<Skill> GetRootSkills(Skillset skillset)
        {
            // Returns null rather than an empty list when the skillset has no root skills.
            List<Skill> rootSkills = skillset.Skills.Where(s => s.IsRoot).ToList();
            if(rootSkills.Count > 0)
            {
                return rootSkills;
            }
            return null;
        }
        
        public static bool IsRootSkill(Skill targetSkill)
        {               
            if (targetSkill.IsRoot)
            {
                return true;
            }
            return false;
        }

        public static bool IsMultipleSkill(string skill)
        {
            if ((allSkillsAsItem.FindAll(s => s.Type.Name.Contains(skill, StringComparison.OrdinalIgnoreCase)).Count()) > 1)
            {
                return true;
            }
            return false;
        }

        public static bool IsLiteralSkill(string skill)
        {
            string adaptedString = Shortcuts.Text.Con(skill, "skill");
            if (allSkillsAsItem.Any(i => i.Type.Name.ToString().Equals(adaptedString, StringComparison.OrdinalIgnoreCase)))
            {
                return true;
            }
            return false;
        }    
        public static bool IsMultipleNotLiteralSkill(string skill)
        {
            bool multiple = IsMultipleSkill(skill);
            bool literal = IsLiteralSkill(skill);
            // True only for ambiguous input, such as a fragment shared by several skill names,
            // that no exact input-plus-"skill" name resolves.
            if(multiple && !literal)
            {
                return true;
            }
            return false;
        }

        public static bool IsSkillInSkillset(Type skill, Skillset skillset)
        {
            if(skillset.Skills.Any(a => a.Type == skill))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns the skillset's own Skill instance for the type, or null when the skillset lacks
        /// it.
        /// </summary>
        public static Skill GetSkillInSkillSet(Type skill, Skillset skillset)
        {
            var foundSkill = skillset.Skills.FirstOrDefault(a => a.Type == skill);
            if (foundSkill != null)
            {
                return foundSkill;
            }
            return null;
        }

        public static void NoNegativeSpecPoints(User user)
        {
            // Recomputes SpecialtyPoints minus SpecialtyCount after each pass and stops once it is
            // zero or more.
            for(int specPointsCurrently = user.SpecialtyPoints - user.Skillset.SpecialtyCount; specPointsCurrently < 0; specPointsCurrently = user.SpecialtyPoints - user.Skillset.SpecialtyCount)
            {                
                // Each pass adds the gap between SpecialtyCost and current XP plus one; with
                // SpecialtyCost 100 and XP 40 it adds 61.
                var amount = (float)(user.Skillset.SpecialtyCost - user.XP);
                user.AddExperience(amount+1);                
            }
        }

        public static int GetSpecPoints (User user)
        {
            int currentSpecPoints = user.SpecialtyPoints;
            return currentSpecPoints;
        }

        public static int GetCurrentSkillLevel (Skill targetSkill)
        {            
            return targetSkill.Level;
        }

        public static Skill GetSkillFromType(System.Type skillAsType)
        {
            // Goes through the skill's tree and returns the tree's StaticSkill rather than looking
            // in any skillset.
            return SkillTree.SkillTreeFromSkill(skillAsType).StaticSkill;
        }

        public static void ChangeSpecPoints (int amount, User targetUser)
        {
            // A negative amount lowers the points; both properties are then marked changed.
            targetUser.SpecialtyPoints = GetSpecPoints(targetUser) + amount;
            targetUser.Changed("SpecialtyPoints");
            targetUser.Changed("XP");

        }

        public static void OnPickupObjectClear (User targetUser)
        {
            // Clears the OnPickupObject handlers only when any are registered.
            if (targetUser.OnPickupObject.Any)
            {
                targetUser.OnPickupObject.Clear();
            }
        }
    }
}

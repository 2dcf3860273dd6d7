// Stand-in for the game's own classes that the plug-in reads and patches, with private members
// public as in the publicized assembly. Each body gives the game's result at level 0 and above;
// the effect methods take their skill's factor from GetSkillFactor and work it through the Mathf
// calls that the plug-in's transpilers expect.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// In the game Skills is a MonoBehaviour on the player's object; this stub is a plain class that
/// takes its player through the constructor.
/// </summary>
public class Skills
{
    public enum SkillType
    {
        None,
        Bows,
        Crossbows,
        BloodMagic,
        Jump,
        Sneak,
        Run,
        Swim,
        Fishing,
        Farming,
        Ride,
        All
    }

    public class SkillDef
    {
        public SkillType m_skill;
        public Sprite m_icon;
        public float m_increseStep = 1f;
    }

    public class Skill
    {
        public SkillDef m_info;
        public float m_level;
        public float m_accumulator;

        public Skill(SkillDef info) => m_info = info;

        public bool Raise(float factor)
        {
            if (m_level >= 100f)
            {
                return false;
            }

            m_accumulator += m_info.m_increseStep * factor * Game.m_skillGainRate;
            if (m_accumulator < GetNextLevelRequirement())
            {
                return false;
            }

            m_level = Mathf.Clamp(m_level + 1f, 0f, 100f);
            m_accumulator = 0f;
            return true;
        }

        public float GetLevelPercentage() => Mathf.Clamp01(m_accumulator / GetNextLevelRequirement());

        private float GetNextLevelRequirement() => (Mathf.Pow(m_level + 1f, 1.5f) * 0.5f) + 0.5f;
    }

    public readonly Dictionary<SkillType, Skill> m_skillData = new Dictionary<SkillType, Skill>();
    public readonly List<SkillDef> m_skills = new List<SkillDef>();
    public Player m_player;
    public bool m_useSkillCap;
    public float m_totalSkillCap = 600f;

    public Skills(Player player)
    {
        m_player = player;
        // The game's prefab defines each skill; here every real one gets a plain definition.
        foreach (SkillType skillType in Enum.GetValues<SkillType>())
        {
            if (skillType != SkillType.None && skillType != SkillType.All)
            {
                m_skills.Add(new SkillDef { m_skill = skillType });
            }
        }
    }

    public Skill GetSkill(SkillType skillType)
    {
        if (!m_skillData.TryGetValue(skillType, out Skill skill))
        {
            skill = new Skill(m_skills.Find(def => def.m_skill == skillType));
            m_skillData.Add(skillType, skill);
        }

        return skill;
    }

    public float GetSkillLevel(SkillType skillType) => GetSkill(skillType).m_level;

    public float GetSkillFactor(SkillType skillType) => Mathf.Clamp01(GetSkillLevel(skillType) / 100f);

    public List<Skill> GetSkillList() => new List<Skill>(m_skillData.Values);

    public float GetTotalSkill()
    {
        float total = 0f;
        foreach (Skill skill in m_skillData.Values)
        {
            total += skill.m_level;
        }

        return total;
    }

    public void GetRandomSkillRange(out float min, out float max, SkillType skillType)
    {
        float skillFactor = GetSkillFactor(skillType);
        min = Mathf.Lerp(0.5f, 0.75f, skillFactor);
        max = Mathf.Lerp(0.7f, 1f, skillFactor);
    }

    public float GetRandomSkillFactor(SkillType skillType)
    {
        float skillFactor = GetSkillFactor(skillType);
        return Mathf.Lerp(Mathf.Lerp(0.5f, 0.75f, skillFactor), Mathf.Lerp(0.7f, 1f, skillFactor), Random.Shared.NextSingle());
    }

    public void LowerAllSkills(float factor)
    {
        foreach (Skill skill in m_skillData.Values)
        {
            skill.m_level -= skill.m_level * factor;
            skill.m_accumulator = 0f;
        }

        m_player.Message(MessageHud.MessageType.TopLeft, "$msg_skills_lowered");
    }

    public void CheatRaiseSkill(string name, float value, bool showMessage = true)
    {
        bool found = false;
        foreach (SkillDef def in m_skills)
        {
            if (name.Equals("all", StringComparison.OrdinalIgnoreCase) || def.m_skill.ToString().Equals(name, StringComparison.OrdinalIgnoreCase))
            {
                found = true;
                Skill skill = GetSkill(def.m_skill);
                // The console keeps each level within the game's 0..100.
                skill.m_level = Mathf.Clamp(skill.m_level + value, 0f, 100f);
                if (m_useSkillCap)
                {
                    RebalanceSkills(def.m_skill);
                }

                if (showMessage)
                {
                    Console.instance.Print("Skill " + def.m_skill + " = " + skill.m_level);
                }
            }
        }

        if (!found)
        {
            Console.instance.Print("Skill not found " + name);
        }
    }

    // Takes what is over the cap off the other positive skills, each in proportion to its level.
    public void RebalanceSkills(SkillType skillType)
    {
        float over = GetTotalSkill() - m_totalSkillCap;
        float others = 0f;
        foreach (KeyValuePair<SkillType, Skill> pair in m_skillData)
        {
            others += pair.Key == skillType ? 0f : Mathf.Max(0f, pair.Value.m_level);
        }

        if (over <= 0f || others <= 0f)
        {
            return;
        }

        foreach (KeyValuePair<SkillType, Skill> pair in m_skillData)
        {
            if (pair.Key != skillType && pair.Value.m_level > 0f)
            {
                pair.Value.m_level -= over * pair.Value.m_level / others;
            }
        }
    }

    public void Save(ZPackage pkg)
    {
        pkg.Write(m_skillData.Count);
        foreach (KeyValuePair<SkillType, Skill> pair in m_skillData)
        {
            pkg.Write((int)pair.Key);
            pkg.Write(pair.Value.m_level);
            pkg.Write(pair.Value.m_accumulator);
        }
    }

    public void Load(ZPackage pkg)
    {
        m_skillData.Clear();
        for (int count = pkg.ReadInt(); count > 0; count--)
        {
            Skill skill = GetSkill((SkillType)pkg.ReadInt());
            skill.m_level = pkg.ReadSingle();
            skill.m_accumulator = pkg.ReadSingle();
        }
    }
}

public class ZPackage
{
    private readonly MemoryStream m_stream = new MemoryStream();

    public void Write(int data) => new BinaryWriter(m_stream).Write(data);

    public void Write(float data) => new BinaryWriter(m_stream).Write(data);

    public int ReadInt() => new BinaryReader(m_stream).ReadInt32();

    public float ReadSingle() => new BinaryReader(m_stream).ReadSingle();

    public void SetPos(int pos) => m_stream.Position = pos;
}

public static class Game
{
    public static float m_skillGainRate = 1f;
}

public class Character
{
    public virtual Skills GetSkills() => null;
}

public class Humanoid : Character
{
    public float m_attackDrawTime;

    // The bow is fully drawn after a time that the Bows skill shortens.
    public float GetAttackDrawPercentage() => Mathf.Clamp01(m_attackDrawTime / Mathf.Lerp(2f, 1f, GetSkills().GetSkillFactor(Skills.SkillType.Bows)));
}

public class Player : Humanoid
{
    public static Player m_localPlayer;

    public readonly Skills m_skills;
    public float m_stamina = 100f;
    // Lower is harder for enemies to notice.
    public float m_stealthFactor;

    public Player()
    {
        m_skills = new Skills(this);
        m_localPlayer = this;
    }

    public override Skills GetSkills() => m_skills;

    /// <summary>
    /// This stub prints the message to standard output, while the game shows it on the player's
    /// HUD.
    /// </summary>
    public void Message(MessageHud.MessageType type, string msg, int amount = 0, Sprite icon = null) => System.Console.WriteLine("[" + type + "] " + msg);

    public void CheckRun(float dt) => m_stamina -= Mathf.Lerp(10f, 5f, m_skills.GetSkillFactor(Skills.SkillType.Run)) * dt;

    public void OnSwimming(float dt) => m_stamina -= Mathf.Lerp(10f, 5f, m_skills.GetSkillFactor(Skills.SkillType.Swim)) * dt;

    public float GetDodgeStaminaUse() => Mathf.Lerp(10f, 5f, m_skills.GetSkillFactor(Skills.SkillType.Jump));

    public void OnSneaking(float dt) => m_stamina -= Mathf.Lerp(5f, 2.5f, m_skills.GetSkillFactor(Skills.SkillType.Sneak)) * dt;

    public void UpdateStealth() => m_stealthFactor = Mathf.Lerp(0.5f, 0.2f, Mathf.Pow(m_skills.GetSkillFactor(Skills.SkillType.Sneak), 2f));
}

public class ItemDrop
{
    public class ItemData
    {
        public float GetWeaponLoadingTime() => Mathf.Lerp(4f, 2f, Player.m_localPlayer.GetSkills().GetSkillFactor(Skills.SkillType.Crossbows));
    }
}

public class HitData
{
}

public class Sadle
{
    public float m_stamina = 100f;

    public void UpdateRiding(float dt) => m_stamina -= Mathf.Lerp(10f, 5f, Player.m_localPlayer.GetSkills().GetSkillFactor(Skills.SkillType.Ride)) * dt;
}

public class FishingFloat
{
    public float m_pullStrength;
    public float m_staminaUse;

    public void FixedUpdate()
    {
        float skillFactor = Player.m_localPlayer.GetSkills().GetSkillFactor(Skills.SkillType.Fishing);
        m_pullStrength = Mathf.Lerp(10f, 20f, skillFactor);
        m_staminaUse = Mathf.Lerp(10f, 5f, skillFactor);
    }
}

public class Piece
{
    // A crop placed by a better farmer grows sooner.
    public float m_growTime;

    public void Awake() => m_growTime = Mathf.Lerp(3000f, 2000f, Player.m_localPlayer.GetSkills().GetSkillFactor(Skills.SkillType.Farming));

    public void OnPlaced() => m_growTime = Mathf.Lerp(3000f, 2000f, Player.m_localPlayer.GetSkills().GetSkillFactor(Skills.SkillType.Farming));
}

public class Attack
{
    public Humanoid m_character;
    public Skills.SkillType m_skillType;
    public float m_harvestRadius;
    public float m_projectileSpread;

    public void DoMeleeAttack() => m_harvestRadius = Mathf.Lerp(4f, 8f, m_character.GetSkills().GetSkillFactor(Skills.SkillType.Farming));

    public void FireProjectileBurst() => m_projectileSpread = Mathf.Lerp(20f, 5f, m_character.GetSkills().GetSkillFactor(m_skillType));
}

public class SE_Shield
{
    public Skills.SkillType m_levelUpSkillOnBreak;
    public float m_absorbDamage;
    public float m_absorbDamagePerSkillLevel;
    public float m_totalAbsorbDamage;

    public void SetLevel(int itemLevel, float skillLevel) => m_totalAbsorbDamage = m_absorbDamage + (skillLevel * m_absorbDamagePerSkillLevel);
}

public class SpawnAbility
{
    public Skills.SkillType m_copySkill;
    public float m_copySkillToRandomFactor;
    public float m_summonMultiplier;

    public void Setup(Character owner, Vector3 velocity, float hitNoise, HitData hitData, ItemDrop.ItemData item, ItemDrop.ItemData ammo) =>
        m_summonMultiplier = 1f + (owner.GetSkills().GetSkillLevel(m_copySkill) * m_copySkillToRandomFactor);
}

public class MessageHud
{
    public enum MessageType
    {
        TopLeft
    }
}

public class Console
{
    public static Console instance = new Console();

    /// <summary>
    /// Prints to standard output here, not to the game's in-game console window.
    /// </summary>
    public void Print(string text) => System.Console.WriteLine(text);
}

public static class Utils
{
    public static Transform FindChild(Transform aParent, string aName)
    {
        for (int i = 0; i < aParent.childCount; i++)
        {
            Transform child = aParent.GetChild(i);
            Transform found = child.gameObject.name == aName ? child : FindChild(child, aName);
            if (found != null)
            {
                return found;
            }
        }

        return null;
    }
}

public class InventoryGui
{
    public static InventoryGui instance;

    public SkillsDialog m_skillsDialog;
}

public class SkillsDialog : MonoBehaviour
{
    public readonly List<GameObject> m_elements = new List<GameObject>();

    public void Setup(Player player)
    {
        m_elements.Clear();
        foreach (Skills.Skill skill in player.GetSkills().GetSkillList())
        {
            var element = new GameObject("skill");
            var levelText = new GameObject("leveltext");
            levelText.transform.SetParent(element.transform);
            // The game shows the level cut to a whole number.
            levelText.AddComponent<TMPro.TMP_Text>().text = ((int)skill.m_level).ToString();
            m_elements.Add(element);
        }
    }
}

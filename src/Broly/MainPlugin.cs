/*
 * Builds and registers one selectable base survivor and three stronger transformation bodies when
 * the plugin loads. For each body it sets stats, ki settings, voice lines, powerup-gain
 * coefficients, localized tokens, hitboxes and skill slots, then registers extra entity states and
 * hooks. Awake fixes the order: assets and prefabs must exist before any body is built, because
 * every builder loads models and sprites from Assets.MainAssetBundle. All builders share the
 * static powerupBodyList and desiredSortPosition. Each skill slot is filled by a helper that
 * creates a DBZSkillDef, a new GenericSkill and a one-variant SkillFamily, and registers the def
 * and family with R2API's ContentAddition.
 */
using BepInEx;
using UnityEngine;
using R2API.Utils;
using System;
using RoR2;
using DBZUtils;
using BepInEx.Configuration;
using EntityStates;
using static R2API.SoundAPI;
using static R2API.LanguageAPI;
using System.Collections.Generic;
using RoR2.Skills;
using static DBZUtils.SkillLocatorExtension;
using R2API;

namespace Broly
{
    /// <summary>
    /// Hard dependencies stop BepInEx from loading this plugin unless R2API and the DBZUtils plugin
    /// are present, and they make both load first. The NetworkCompatibility attribute makes
    /// multiplayer require every player to run this mod at the same version.
    /// </summary>
    [BepInDependency(R2API.R2API.PluginGUID, BepInDependency.DependencyFlags.HardDependency)]
    [BepInDependency("com.Garterio.DBZUtils", BepInDependency.DependencyFlags.HardDependency)]
    [BepInPlugin(MODUID, MODNAME, VERSION)]
    [NetworkCompatibility(CompatibilityLevel.EveryoneMustHaveMod, VersionStrictness.EveryoneNeedSameModVersion)]

    public class MainPlugin : BaseUnityPlugin
    {
        /// <summary>
        /// This is the GUID passed to BepInPlugin, so any plugin that declares a dependency on this
        /// one must use this exact string.
        /// </summary>
        public const string MODUID = "com.Garterio.Broly";
        public const string MODNAME = "Broly";
        public const string VERSION = "2.0.1";

        /// <summary>
        /// Each name/key pair drives a powerup body. The name becomes the body name (name +
        /// "Body"), the case label in CreatePowerupSurvivor's switch and the display-name token
        /// value. The key prefixes the _NAME, _SUBTITLE, _DESCRIPTION, _OUTRO and _FAIL tokens. If
        /// you rename a value, also update powerupBodyList and the switch.
        /// </summary>
        public const string SURVIVORNAME = "Broly (LSSJ)";
        public const string SURVIVORNAMEKEY = "BROLY";

        /// <summary>
        /// CreateSurvivor writes its "BROLY0_..." tokens and the "BrolyBody" name as literals
        /// instead of building them from these constants, so a change here must be repeated there
        /// by hand.
        /// </summary>
        public const string SURVIVORNAME0 = "Broly";
        public const string SURVIVORNAMEKEY0 = "BROLY0";

        public const string SURVIVORNAME1 = "Broly (Wrath)";
        public const string SURVIVORNAMEKEY1 = "BROLY1";

        public const string SURVIVORNAME2 = "Broly (SSJ)";
        public const string SURVIVORNAMEKEY2 = "BROLY2";

        /// <summary>
        /// Each entry must equal a body.name set below: "BrolyBody" from CreateSurvivor, and
        /// survivor name + "Body" from CreatePowerupSurvivor, for example "Broly (SSJ)" gives
        /// "Broly (SSJ)Body". The same list instance is handed to every DBZSurvivorDef that keeps
        /// it, so mutating it affects all of them.
        /// </summary>
        private static List<string> powerupBodyList = new List<string> { "BrolyBody", "Broly (Wrath)Body", "Broly (SSJ)Body", "Broly (LSSJ)Body" };
        /// <summary>
        /// The base survivor sorts at 16. Every powerup variant sorts at 16.1, which keeps it
        /// directly after the base in character ordering.
        /// </summary>
        private static float desiredSortPosition = 16f;

        /// <summary>
        /// BepInEx calls this once on plugin load. Everything below runs in sequence on that single
        /// call.
        /// </summary>
        private void Awake()
        {
            Assets.PopulateAssets(); //must load this first <3
            // Prefabs must be created before the survivors, because the skill helpers read icons
            // such as DBZUtils.Prefabs.poweredShellIcon while they are being built.
            Prefabs.CreatePrefabs();

            //Init
            CreateSurvivor();           
            // The last argument is only the default for each body's "Stat Multiplier" config
            // entry. With the defaults, base max health of 110 becomes 220 for Wrath, 330 for SSJ
            // and 440 for LSSJ.
            CreatePowerupSurvivor("brolyFury", SURVIVORNAME1, SURVIVORNAMEKEY1, 2f);
            CreatePowerupSurvivor("brolySSJ", SURVIVORNAME2, SURVIVORNAMEKEY2, 3f);
            CreatePowerupSurvivor("broly", SURVIVORNAME, SURVIVORNAMEKEY, 4f);


            // Entity states are registered after the bodies are built. The skill defs above only
            // store the state types, so the registration just has to happen during this load.
            RegisterStates();
            Hook.Hooks();
        }

        /// <summary>
        /// Builds the base form, which is the one visible in character select with default
        /// settings. Unlike the powerup variants, it gets unscaled stats, two jumps, a custom main
        /// state and its own fixed token set.
        /// </summary>
        internal static void CreateSurvivor()
        {
            // The loaded prefab is both the body's model and the parent of the melee hitbox
            // created further down.
            var model = Assets.MainAssetBundle.LoadAsset<GameObject>("brolyBase");

            // The helper returns the CharacterBody it set up on the model and hands out the
            // matching SurvivorDef, which is later given a color and sort position.
            var body = DBZUtils.DBZSurvivors.SetupNewDBZSurvivor(model, SURVIVORNAME0, out var survivorDef);
            body.name = "BrolyBody";
            body.baseNameToken = "BROLY0_NAME";
            body.subtitleNameToken = "BROLY0_SUBTITLE";
            // This is an assignment, not a bitwise OR, so any flags the setup helper may have set
            // are replaced by ImmuneToExecutes alone.
            body.bodyFlags = CharacterBody.BodyFlags.ImmuneToExecutes;
            body.rootMotionInMainState = false;
            body.mainRootSpeed = 0f;
            body.baseMaxHealth = 110f;
            // The level* values are added per level gained. For example, three level-ups raise max
            // health from 110 to 110 + 3 * 33 = 209, and base damage from 12 to 12 + 3 * 2.4 =
            // 19.2.
            body.levelMaxHealth = 33f;
            body.baseRegen = 1.5f;
            body.levelRegen = 0.2f;
            body.baseMaxShield = 0f;
            body.levelMaxShield = 0f;
            body.baseMoveSpeed = 7f;
            body.levelMoveSpeed = 0f;
            body.baseAcceleration = 110f;
            body.baseJumpPower = 15f;
            body.levelJumpPower = 0f;
            body.baseDamage = 12f;
            body.levelDamage = 2.4f;
            body.baseAttackSpeed = 1f;
            body.levelAttackSpeed = 0f;
            body.baseCrit = 1f;
            body.levelCrit = 0f;
            body.baseArmor = 20f;
            body.levelArmor = 0f;
            // The base form gets two jumps. Every powerup variant is set to one.
            body.baseJumpCount = 2;
            body.sprintingSpeedMultiplier = 1.45f;
            body.wasLucky = false;
            body.hideCrosshair = false;
            body.hullClassification = HullClassification.Human; //use display prefab for other types
            // The portrait stores the sprite's underlying texture, not the Sprite itself.
            body.portraitIcon = Assets.MainAssetBundle.LoadAsset<Sprite>("portraitBase").texture;
            body.isChampion = false;
            body.currentVehicle = null;
            body.skinIndex = 0u;
            // Unity colors take 0–1 floats, so the 0–255 channel values are divided by 255. This
            // same color is copied into survivorDef.primaryColor further down.
            body.bodyColor = new Color(163f / 255, 184f / 255, 25f / 255);

            // One config file per body. Every Bind below reads its value once through .Value, so
            // edits to the file only take effect on the next game start.
            ConfigFile config = DBZUtils.Utils.CreateConfig(body);

            //Ki
            DBZUtils.KiBehaviour kiStats = body.GetComponent<KiBehaviour>();
            // Regeneration is left at the component's own defaults here, while powerup bodies
            // overwrite maxKiValue and passiveRegenValue. hasPowerup lets this form transform into
            // the bodies in powerupBodyList.
            kiStats.passiveRegen = true;
            kiStats.hasPowerup = true;

            //Sounds
            DBZSurvivorDef dbzSurvivorDef = ScriptableObject.CreateInstance<DBZSurvivorDef>();
            dbzSurvivorDef.attackVO = Sounds.Play_DBZ_Broly_ATKGrunt;
            dbzSurvivorDef.bossEncounterVO = Sounds.Play_DBZ_Broly_FinalBossEncounter;
            dbzSurvivorDef.bossKillVO = Sounds.Play_DBZ_Broly_BossKill;
            dbzSurvivorDef.heavyHitVO = Sounds.Play_DBZ_Broly_HeavyDMGGrunt;
            dbzSurvivorDef.killVO = Sounds.Play_DBZ_Broly_Kill;
            dbzSurvivorDef.lightHitVO = Sounds.Play_DBZ_Broly_LightDMGGrunt;
            dbzSurvivorDef.skillVO = Sounds.Play_DBZ_Broly_Skill;
            dbzSurvivorDef.deathVO = Sounds.Play_DBZ_Broly_Death;
            // The base form uses VFXColor.Null. The powerup forms use Green.
            dbzSurvivorDef.vfxColor = DBZSurvivorDef.VFXColor.Null;

            dbzSurvivorDef.config = config;

            dbzSurvivorDef.powerupBodyList = powerupBodyList;
            // These coefficients decide how fast the transformation bar fills. According to the
            // bound descriptions, a gain is the specific coefficient times its base coefficient
            // times the powerup count. For example, a regular kill at powerup count 1 with the
            // defaults gives 0.01 * 1 * 1 = 0.01.
            dbzSurvivorDef.memory = new DBZSurvivorDef.PowerupMemory
            {
                spentKiCoefficient = config.Bind("Powerup: Ki Spent", "Coefficient", 0.0025f, "").Value,
                baseKillCoefficient = config.Bind("Powerup: Base Kill", "Coefficient", 1f, "FinalValue = xKillCoeff * baseKillCoefficient * powerupCount").Value,
                regularKillCoefficient = config.Bind("Powerup: Regular Enemy Kill", "Coefficient", 0.01f, "").Value,
                eliteKillCoefficient = config.Bind("Powerup: Elite Kill", "Coefficient", 0.02f, "").Value,
                bossKillCoefficient = config.Bind("Powerup: Boss Kill", "Coefficient", 0.035f, "").Value,
                baseItemCoefficient = config.Bind("Powerup: Base Item", "Coefficient", 1f, "FinalValue = xItemCoeff * baseItemCoefficient * powerupCount").Value,
                whiteItemCoefficient = config.Bind("Powerup: White Item", "Coefficient", 0.001f, "").Value,
                greenItemCoefficient = config.Bind("Powerup: Green Item", "Coefficient", 0.002f, "").Value,
                bossItemCoefficient = config.Bind("Powerup: Boss Item", "Coefficient", 0.003f, "").Value,
                redItemCoefficient = config.Bind("Powerup: Red Item", "Coefficient", 0.0035f, "").Value,
                lunarItemMaxCoefficient = config.Bind("Powerup: Lunar Item Max Coefficient", "Coefficient", 0.004f, "Random chance between 0 and this value.").Value,
                moddedTierItemCoefficient = config.Bind("Powerup: Ki Spent", "Coefficient", 0.0025f, "").Value,
                baseDamageDealtCoefficient = config.Bind("Powerup: Damage Dealt", "Coefficient", 5E-07f, "FinalValue = xDamageDealt * baseDamageCoefficient * powerupCount. Item procs count towards powerup gains.").Value,
                baseDamageTakenCoefficient = config.Bind("Powerup: Damage Taken", "Coefficient", 5E-06f, "FinalValue = xDamageTaken * baseDamageCoefficient * powerupCount").Value,
                requiredKillsForBonus = config.Bind("Powerup: Required Kills For Bonus Gain", "Kills", 100, "").Value,
                bonusBasedOnRequiredKills = config.Bind("Powerup: Bonus Based On Required Kills", "Bonus", 0.0025f, "FinalValue = bonusBasedOnRequiredKills * powerupCount").Value
            };

            // The catalog is keyed by baseNameToken, so that token has to be set before this call
            // ("BROLY0_NAME" here).
            DBZUtils.DBZSurvivorCatalog.AddDBZSurvivorDef(body.baseNameToken, dbzSurvivorDef);

            EntityStateMachine esm = body.GetComponent<EntityStateMachine>();
            // Only the base form replaces its main state. The powerup bodies instead replace their
            // initial (spawn) state.
            esm.mainStateType = new SerializableEntityStateType(typeof(DBZCharacterMain));

            //Language
            string description = "<style=cSub>\r\n\r\n< ! > " + Environment.NewLine + "<style=cSub>\r\n\r\n< ! > " + Environment.NewLine + "<style=cSub>\r\n\r\n< ! > " + Environment.NewLine + "<style=cSub>\r\n\r\n< ! > ";
            string outro = "..and so he left.";
            string outroFailure = "..and so he vanished.";
            // These keys match the baseNameToken and subtitleNameToken assigned above. Changing
            // one side without the other leaves the raw token visible in game.
            LanguageAPI.Add("BROLY0_NAME", "Broly");
            LanguageAPI.Add("BROLY0_DESCRIPTION", description);
            LanguageAPI.Add("BROLY0_SUBTITLE", "Legendary Super Saiyan");
            LanguageAPI.Add("BROLY0_OUTRO", outro);
            LanguageAPI.Add("BROLY0_FAIL", outroFailure);

            survivorDef.primaryColor = body.bodyColor;
            // Uses the shared base sort value with no offset, so the powerup variants at +0.1 come
            // after it.
            survivorDef.desiredSortPosition = desiredSortPosition;

            // The "Punch" hitbox is parented to the model root. The next line moves it 1.15 up and
            // 1 forward in model-local space. The powerup forms use a slightly larger 5.5 × 5.5 ×
            // 5.8 box, placed at 1.3 up.
            GameObject hitbox = DBZUtils.Utils.CreateHitbox("Punch", model.transform, new Vector3(5.1f, 5.1f, 5.4f));

            hitbox.transform.localPosition = new Vector3(0f, 1.15f, 1f);

            //Skills
                
            SkillLocator skillLocator = body.GetComponent<SkillLocator>();
            // Each helper replaces its slot on the SkillLocator with a newly added GenericSkill.
            // Calling one helper twice on the same body would leave an extra, unreferenced
            // GenericSkill on the object.
            AddPrimary(skillLocator);
            // The base form's secondary fires QuickEventProjectileState. Its special is the same
            // explosive wave that Wrath later uses as its secondary.
            AddSecondary(skillLocator, "DBZ_POWEREDSHELL_SKILL_NAME", "DBZ_POWEREDSHELL_SKILL_DESCRIPTION", DBZUtils.Prefabs.poweredShellIcon, typeof(QuickEventProjectileState), "NoMovement");
            AddUtility(skillLocator);
            AddSpecial(skillLocator, "DBZ_SUPEREXPLOSIVEWAVE_NAME", "DBZ_SUPEREXPLOSIVEWAVE_DESCRIPTION", DBZUtils.Prefabs.superexplosivewaveGREEN, typeof(ExplosiveWave), "NoMovement");
        }

        /// <summary>
        /// Builds one transformation body from the named model. statMultValue seeds the "Stat
        /// Multiplier" config entry, and the resulting value scales health, regen, damage, crit,
        /// armor and ki. Which skills, portrait and extras the body gets depends on which name
        /// constant survivorName matches.
        /// </summary>
        internal static void CreatePowerupSurvivor(string modelName, string survivorName, string survivorNameKey, float statMultValue)
        {
            var model = Assets.MainAssetBundle.LoadAsset<GameObject>(modelName);

            var body = DBZUtils.DBZSurvivors.SetupNewDBZSurvivor(model, survivorName, out var survivorDef);
            // Only the powerup bodies get the aim indicator component.
            body.gameObject.AddComponent<DBZAimIndicator>();
            ConfigFile config = DBZUtils.Utils.CreateConfig(body);
            // With the default of 3 (SSJ), base health becomes 330, damage 36, damage per level
            // 7.2, crit 3 and armor 60. Move speed, jump power and attack speed stay unscaled.
            float stat = config.Bind("Powerup: Stat Multiplier", "Multiplier", statMultValue, "").Value;
            SkillLocator skillLocator = body.GetComponent<SkillLocator>();

            // This produces, for example, "Broly (Wrath)Body". It must stay identical to the entry
            // in powerupBodyList.
            body.name = survivorName + "Body";
            body.baseNameToken = survivorNameKey + "_NAME";
            body.subtitleNameToken = survivorNameKey + "_SUBTITLE";
            body.bodyFlags = CharacterBody.BodyFlags.ImmuneToExecutes;
            body.rootMotionInMainState = false;
            body.mainRootSpeed = 0f;
            body.baseMaxHealth = 110f * stat;
            body.levelMaxHealth = 33f * stat;
            body.baseRegen = 1.5f * stat;
            body.levelRegen = 0.2f * stat;
            body.baseMaxShield = 0f;
            body.levelMaxShield = 0f;
            body.baseMoveSpeed = 7f;
            body.levelMoveSpeed = 0f;
            body.baseAcceleration = 110f;
            body.baseJumpPower = 15f;
            body.levelJumpPower = 0f;
            body.baseDamage = 12f * stat;
            body.levelDamage = 2.4f * stat;
            body.baseAttackSpeed = 1f;
            body.levelAttackSpeed = 0f;
            body.baseCrit = 1f * stat;
            body.levelCrit = 0f;
            body.baseArmor = 20f * stat;
            body.levelArmor = 0f;
            // Powerup bodies get a single jump, while the base form gets two.
            body.baseJumpCount = 1;
            body.sprintingSpeedMultiplier = 1.45f;
            body.wasLucky = false;
            body.hideCrosshair = false;
            body.hullClassification = HullClassification.Human; //use display prefab for other types
            body.isChampion = false;
            body.currentVehicle = null;
            body.skinIndex = 0u;
            body.bodyColor = new Color(163f / 255, 184f / 255, 25f / 255);
            // Sets the point that aiming starts from to 1 unit above the body's origin.
            body.aimOriginTransform.localPosition = new Vector3(0f, 1f, 0f);

            //Ki
            DBZUtils.KiBehaviour kiStats = body.GetComponent<KiBehaviour>();

            kiStats.hasPowerup = true;
            // Both ki values scale with stat. At 4 (LSSJ), maximum ki is 4 and passive regen is
            // 0.08.
            kiStats.maxKiValue = 1f * stat;
            kiStats.passiveRegenValue = 0.02f * stat;
            kiStats.passiveRegen = true;

            EntityStateMachine esm = body.GetComponent<EntityStateMachine>();
            // New instances of this body start in BasePowerupSpawnState.
            esm.initialStateType = new SerializableEntityStateType(typeof(BasePowerupSpawnState));

            //Sounds
            DBZSurvivorDef dbzSurvivorDef = ScriptableObject.CreateInstance<DBZSurvivorDef>();
            dbzSurvivorDef.config = config;

            dbzSurvivorDef.attackVO = Sounds.Play_DBZ_Broly_ATKGrunt;
            dbzSurvivorDef.bossEncounterVO = Sounds.Play_DBZ_Broly_FinalBossEncounter;
            dbzSurvivorDef.bossKillVO = Sounds.Play_DBZ_Broly_BossKill;
            dbzSurvivorDef.heavyHitVO = Sounds.Play_DBZ_Broly_HeavyDMGGrunt;
            dbzSurvivorDef.killVO = Sounds.Play_DBZ_Broly_Kill;
            dbzSurvivorDef.lightHitVO = Sounds.Play_DBZ_Broly_LightDMGGrunt;
            dbzSurvivorDef.skillVO = Sounds.Play_DBZ_Broly_Skill;
            dbzSurvivorDef.deathVO = Sounds.Play_DBZ_Broly_Death;
            dbzSurvivorDef.vfxColor = DBZSurvivorDef.VFXColor.Green;

            // The values match the base form's, but they are bound in this body's own config, so
            // each form can be tuned separately.
            dbzSurvivorDef.memory = new DBZSurvivorDef.PowerupMemory
            {
                spentKiCoefficient = config.Bind("Powerup: Ki Spent", "Coefficient", 0.0025f, "").Value,
                baseKillCoefficient = config.Bind("Powerup: Base Kill", "Coefficient", 1f, "FinalValue = xKillCoeff * baseKillCoefficient * powerupCount").Value,
                regularKillCoefficient = config.Bind("Powerup: Regular Enemy Kill", "Coefficient", 0.01f, "").Value,
                eliteKillCoefficient = config.Bind("Powerup: Elite Kill", "Coefficient", 0.02f, "").Value,
                bossKillCoefficient = config.Bind("Powerup: Boss Kill", "Coefficient", 0.035f, "").Value,
                baseItemCoefficient = config.Bind("Powerup: Base Item", "Coefficient", 1f, "FinalValue = xItemCoeff * baseItemCoefficient * powerupCount").Value,
                whiteItemCoefficient = config.Bind("Powerup: White Item", "Coefficient", 0.001f, "").Value,
                greenItemCoefficient = config.Bind("Powerup: Green Item", "Coefficient", 0.002f, "").Value,
                bossItemCoefficient = config.Bind("Powerup: Boss Item", "Coefficient", 0.003f, "").Value,
                redItemCoefficient = config.Bind("Powerup: Red Item", "Coefficient", 0.0035f, "").Value,
                lunarItemMaxCoefficient = config.Bind("Powerup: Lunar Item Max Coefficient", "Coefficient", 0.004f, "Random chance between 0 and this value.").Value,
                moddedTierItemCoefficient = config.Bind("Powerup: Ki Spent", "Coefficient", 0.0025f, "").Value,
                baseDamageDealtCoefficient = config.Bind("Powerup: Damage Dealt", "Coefficient", 5E-07f, "FinalValue = xDamageDealt * baseDamageCoefficient * powerupCount. Item procs count towards powerup gains.").Value,
                baseDamageTakenCoefficient = config.Bind("Powerup: Damage Taken", "Coefficient", 5E-06f, "FinalValue = xDamageTaken * baseDamageCoefficient * powerupCount").Value,
                requiredKillsForBonus = config.Bind("Powerup: Required Kills For Bonus Gain", "Kills", 100, "").Value,
                bonusBasedOnRequiredKills = config.Bind("Powerup: Bonus Based On Required Kills", "Bonus", 0.0025f, "FinalValue = bonusBasedOnRequiredKills * powerupCount").Value
            };

            // The LSSJ case below sets this back to null on the same def, making LSSJ the end of
            // the chain.
            dbzSurvivorDef.powerupBodyList = powerupBodyList;

            // Only the three powerup name constants are handled. Any other name gets no skills,
            // portrait or custom sort position from this method.
            switch (survivorName)
            {
                case SURVIVORNAME1: //BROLY1
                    // Raises the first child of the model base by 2.4, lifting the visible model
                    // relative to the body.
                    body.GetComponent<ModelLocator>().modelBaseTransform.GetChild(0).localPosition = new Vector3(0f, 2.4f, 0f);
                    survivorDef.desiredSortPosition = desiredSortPosition + 0.1f;
                    body.portraitIcon = Assets.MainAssetBundle.LoadAsset<Sprite>("portraitWrath").texture;

                    //Skills
                    AddPrimary(skillLocator);
                    // Wrath's secondary uses the same explosive wave as the base form's special,
                    // along with its 6-second cooldown and 0.2 ki cost.
                    AddSecondary(skillLocator, "DBZ_SUPEREXPLOSIVEWAVE_NAME", "DBZ_SUPEREXPLOSIVEWAVE_DESCRIPTION", DBZUtils.Prefabs.superexplosivewaveGREEN, typeof(ExplosiveWave), "NoMovement");
                    AddUtility(skillLocator);
                    // GiganticRage runs on the "Idle1" state machine, not "NoMovement".
                    AddSpecial(skillLocator, "DBZ_GIGANTICRAGE_SKILL_NAME", "DBZ_GIGANTICRAGE_SKILL_DESCRIPTION", Assets.MainAssetBundle.LoadAsset<Sprite>("giganticRage"), typeof(GiganticRageState), "Idle1");

                    // A second, larger hitbox (8 units per side) named "GiganticRage", placed 1.5
                    // up and 2 forward, exists only on the Wrath model.
                    GameObject meleeStateHitboxGiganticRage = DBZUtils.Utils.CreateHitbox("GiganticRage", model.transform, Vector3.one * 8f);
                    meleeStateHitboxGiganticRage.transform.localPosition = new Vector3(0f, 1.5f, 2f);
                    break;
                case SURVIVORNAME2: //BROLY2
                    body.GetComponent<ModelLocator>().modelBaseTransform.GetChild(0).localPosition = new Vector3(0f, 2.4f, 0f);

                    // These tokens are registered only while the SSJ body is being built.
                    LanguageAPI.Add("BROLY_KIBLASTS_NAME", "Spread Shot");
                    LanguageAPI.Add("BROLY_KIBLASTS_DESCRIPTION", "Quickly fire ki blasts for <style=cIsDamage>180% damage</style>.");

                    //Skills
                    AddPrimary(skillLocator);
                    AddSecondary(skillLocator, "BROLY_KIBLASTS_NAME", "BROLY_KIBLASTS_DESCRIPTION", DBZUtils.Prefabs.lightgrenadeGREEN, typeof(KiBlasts), "Idle1");
                    AddUtility(skillLocator);
                    // SSJ's special reuses the LSSJ secondary's state and "BROLY_M2" tokens. Those
                    // tokens are registered in AddSecondaryLSSJ when the LSSJ body is built later
                    // in Awake.
                    AddSpecial(skillLocator, "BROLY_M2", "BROLY_M2_DESCRIPTION", Assets.MainAssetBundle.LoadAsset<Sprite>("secondary"), typeof(Secondary), "NoMovement");

                    survivorDef.desiredSortPosition = desiredSortPosition + 0.1f;
                    body.portraitIcon = Assets.MainAssetBundle.LoadAsset<Sprite>("portraitSSJ").texture;
                    break;
                case SURVIVORNAME: //BROLY
                    body.GetComponent<ModelLocator>().modelBaseTransform.GetChild(0).localPosition = new Vector3(0f, 2.4f, 0f);

                    // Records a position for this model in DBZUtils' shared scene-prop table.
                    DBZSurvivors.survivorSceneProps.Add(model, new DBZSurvivors.TransformMemory { position = new Vector3(1.2f, 1.157f, 11f) });

                    body.portraitIcon = Assets.MainAssetBundle.LoadAsset<Sprite>("portrait").texture;

                    survivorDef.desiredSortPosition = desiredSortPosition + 0.1f;

                    // Only the LSSJ body gets the revive component described by its passive text.
                    body.gameObject.AddComponent<BrolyRevive>();

                    // The final form can't transform any further. It has no powerup flag, and the
                    // list reference is cleared on its def.
                    kiStats.hasPowerup = false;
                    dbzSurvivorDef.powerupBodyList = null;

                    // The passive tokens are registered here and attached to the passive slot
                    // below. Only this form turns on a passive skill.
                    LanguageAPI.Add("BROLY_PASSIVE_NAME", "Saiyan Power");
                    LanguageAPI.Add("BROLY_PASSIVE_DESCRIPTION", "Once a stage, revive yourself after taking lethal damage <style=cIsHealing>restoring</style> <style=cIsHealth>50% Health</style> and perform Blast Meteor for no cost.");

                    //passive
                    skillLocator.passiveSkill.enabled = true;
                    skillLocator.passiveSkill.skillNameToken = "BROLY_PASSIVE_NAME";
                    skillLocator.passiveSkill.skillDescriptionToken = "BROLY_PASSIVE_DESCRIPTION";
                    skillLocator.passiveSkill.icon = Assets.MainAssetBundle.LoadAsset<Sprite>("passive");

                    //Skills
                    AddPrimary(skillLocator);
                    // LSSJ uses dedicated builders for its secondary and its two switchable
                    // specials, not the generic AddSecondary/AddSpecial.
                    AddSecondaryLSSJ(skillLocator);
                    AddUtility(skillLocator);
                    AddSpecialsLSSJ(skillLocator);

                    break;
            }

            // Registration happens after the switch, so the def already has any per-form changes,
            // such as LSSJ's null body list.
            DBZUtils.DBZSurvivorCatalog.AddDBZSurvivorDef(body.baseNameToken, dbzSurvivorDef);

            // This is the base text plus one extra line about filling the transformation bar.
            string description = "<style=cSub>\r\n\r\n< ! > " + Environment.NewLine + "<style=cSub>\r\n\r\n< ! > " + Environment.NewLine + "<style=cSub>\r\n\r\n< ! > " + Environment.NewLine + "<style=cSub>\r\n\r\n< ! > " + Environment.NewLine + "<style=cSub>\r\n\r\n< ! > Fill up your transformation bar by beating enemies, using skills, and playing the game in general.";
            string outro = "..and so he left.";
            string outroFailure = "..and so he vanished.";
            // All five tokens are derived from survivorNameKey, so for "BROLY2" they are
            // BROLY2_NAME, BROLY2_DESCRIPTION, BROLY2_SUBTITLE, BROLY2_OUTRO and BROLY2_FAIL.
            LanguageAPI.Add(survivorNameKey + "_NAME", survivorName);
            LanguageAPI.Add(survivorNameKey + "_DESCRIPTION", description);
            LanguageAPI.Add(survivorNameKey + "_SUBTITLE", "Legendary Super Saiyan");
            LanguageAPI.Add(survivorNameKey + "_OUTRO", outro);
            LanguageAPI.Add(survivorNameKey + "_FAIL", outroFailure);

            //change display prefab

            survivorDef.primaryColor = body.bodyColor;

            // The character-select display prefab is generated from the same model through
            // RemoveDither and named survivorName + "Display".
            survivorDef.displayPrefab = Utils.RemoveDither(model, survivorName + "Display");

            // Powerup forms are hidden from character select unless each body's config sets Hidden
            // to false.
            survivorDef.hidden = config.Bind("Hidden Survivor", "Hidden", true, "Hide in Character Select").Value;

            // Uses the same hitbox name as the base form, with a slightly bigger box and placed a
            // little higher.
            GameObject hitbox = DBZUtils.Utils.CreateHitbox("Punch", model.transform, new Vector3(5.5f, 5.5f, 5.8f));

            hitbox.transform.localPosition = new Vector3(0f, 1.3f, 1f);
        }

        /// <summary>
        /// Adds the custom state types to R2API's content, so they are known when skills put bodies
        /// into them. The out result is discarded, so any failed registration goes unnoticed here.
        /// </summary>
        private void RegisterStates()
        {
            ContentAddition.AddEntityState<Secondary>(out _);
            ContentAddition.AddEntityState<SecondaryFire>(out _);
            ContentAddition.AddEntityState<Special>(out _);
            ContentAddition.AddEntityState<BaseSpecialAlt>(out _);
            ContentAddition.AddEntityState<SpecialAltFire>(out _);
            ContentAddition.AddEntityState<KiBlasts>(out _);
            ContentAddition.AddEntityState<ExplosiveWave>(out _);
            ContentAddition.AddEntityState<ExplosiveWaveFire>(out _);
        }

        /// <summary>
        /// Shared builder for a one-stock secondary: 6-second cooldown starting when the skill
        /// ends, a kiCost of 0.2, and a caller-chosen state type, icon, tokens and state machine.
        /// </summary>
        private static void AddSecondary(SkillLocator skillLocator, string nameToken, string descToken, Sprite sprite, Type type, string stateMachine = "NoMovement")
        {
            DBZSkillDef skillDef = ScriptableObject.CreateInstance<DBZSkillDef>();
            skillDef.activationStateMachineName = stateMachine;
            skillDef.activationState = new SerializableEntityStateType(type);
            skillDef.baseMaxStock = 1;
            skillDef.baseRechargeInterval = 6f;
            skillDef.beginSkillCooldownOnSkillEnd = true;
            skillDef.canceledFromSprinting = false;
            skillDef.fullRestockOnAssign = true;
            skillDef.interruptPriority = InterruptPriority.Any;
            skillDef.isCombatSkill = true;
            skillDef.mustKeyPress = false;
            skillDef.cancelSprintingOnActivation = true;
            skillDef.rechargeStock = 1;
            skillDef.requiredStock = 1;
            skillDef.stockToConsume = 1;
            skillDef.icon = sprite;
            skillDef.skillDescriptionToken = descToken;
            skillDef.skillName = nameToken;
            skillDef.skillNameToken = nameToken;
            skillDef.kiCost = 0.2f;

            ContentAddition.AddSkillDef(skillDef);

            // Replaces whatever GenericSkill the secondary slot pointed to with a new component on
            // the same object.
            skillLocator.secondary = skillLocator.gameObject.AddComponent<GenericSkill>();
            var skillFamily = ScriptableObject.CreateInstance<SkillFamily>();
            skillFamily.variants = new SkillFamily.Variant[1];
            // GenericSkill exposes skillFamily only as a getter, so the backing field is assigned
            // through reflection.
            R2API.Utils.Reflection.SetFieldValue(skillLocator.secondary, "_skillFamily", skillFamily);

            // Reading back through the property returns the family just injected, so the variant
            // is written into that instance.
            var newSkillFamily = skillLocator.secondary.skillFamily;
            // Each family has exactly one variant, so there is no choice in loadout for this slot.
            newSkillFamily.variants[0] = new SkillFamily.Variant
            {
                skillDef = skillDef,
                viewableNode = new ViewablesCatalog.Node(skillDef.skillNameToken, false, null)
            };

            // The family is registered only after its variant is filled in, so the content pack
            // never receives an empty family.
            R2API.ContentAddition.AddSkillFamily(newSkillFamily);
        }

        /// <summary>
        /// The same pattern as AddSecondary, but with a 12-second cooldown and a kiCost of 0.55.
        /// </summary>
        private static void AddSpecial(SkillLocator skillLocator, string nameToken, string descToken, Sprite sprite, Type type, string stateMachine = "NoMovement")
        {
            DBZSkillDef skillDef = ScriptableObject.CreateInstance<DBZSkillDef>();
            skillDef.activationStateMachineName = stateMachine;
            skillDef.activationState = new SerializableEntityStateType(type);
            skillDef.baseMaxStock = 1;
            skillDef.baseRechargeInterval = 12f;
            skillDef.beginSkillCooldownOnSkillEnd = true;
            skillDef.canceledFromSprinting = false;
            skillDef.fullRestockOnAssign = true;
            skillDef.interruptPriority = InterruptPriority.Any;
            skillDef.isCombatSkill = true;
            skillDef.mustKeyPress = false;
            skillDef.cancelSprintingOnActivation = true;
            skillDef.rechargeStock = 1;
            skillDef.requiredStock = 1;
            skillDef.stockToConsume = 1;
            skillDef.icon = sprite;
            skillDef.skillDescriptionToken = descToken;
            skillDef.skillName = nameToken;
            skillDef.skillNameToken = nameToken;
            skillDef.kiCost = 0.55f;

            ContentAddition.AddSkillDef(skillDef);

            skillLocator.special = skillLocator.gameObject.AddComponent<GenericSkill>();
            var skillFamily = ScriptableObject.CreateInstance<SkillFamily>();
            skillFamily.variants = new SkillFamily.Variant[1];
            R2API.Utils.Reflection.SetFieldValue(skillLocator.special, "_skillFamily", skillFamily);

            var newSkillFamily = skillLocator.special.skillFamily;
            newSkillFamily.variants[0] = new SkillFamily.Variant
            {
                skillDef = skillDef,
                viewableNode = new ViewablesCatalog.Node(skillDef.skillNameToken, false, null)
            };

            R2API.ContentAddition.AddSkillFamily(newSkillFamily);
        }

        /// <summary>
        /// Builds the melee primary shared by every form. It runs DBZMeleeSkillState on the
        /// "Weapon" state machine.
        /// </summary>
        private static void AddPrimary(SkillLocator skillLocator)
        {
            DBZSkillDef skillDef = ScriptableObject.CreateInstance<DBZSkillDef>();
            // This runs once per body, so the same token is added four times with the same text.
            LanguageAPI.Add("BROLY_M1", "Gigantic Fury");
            skillDef.activationStateMachineName = "Weapon";
            skillDef.activationState = new SerializableEntityStateType(typeof(DBZMeleeSkillState));
            // Max stock, recharge, required and consumed stock are all zero, so the skill never
            // waits on stock or cooldown and can be used at any time.
            skillDef.baseMaxStock = 0;
            skillDef.baseRechargeInterval = 0f;
            skillDef.beginSkillCooldownOnSkillEnd = true;
            skillDef.canceledFromSprinting = false;
            skillDef.fullRestockOnAssign = true;
            skillDef.interruptPriority = InterruptPriority.Any;
            skillDef.isCombatSkill = true;
            skillDef.mustKeyPress = false;
            skillDef.cancelSprintingOnActivation = true;
            skillDef.rechargeStock = 0;
            skillDef.requiredStock = 0;
            skillDef.stockToConsume = 0;
            skillDef.icon = Assets.MainAssetBundle.LoadAsset<Sprite>("primary");
            skillDef.skillDescriptionToken = "DBZ_MELEE_SKILL_DESCRIPTION";
            skillDef.skillName = "BROLY_M1";
            skillDef.skillNameToken = "BROLY_M1";

            ContentAddition.AddSkillDef(skillDef);

            skillLocator.primary = skillLocator.gameObject.AddComponent<GenericSkill>();

            var skillFamily = ScriptableObject.CreateInstance<SkillFamily>();
            skillFamily.variants = new SkillFamily.Variant[1];
            R2API.Utils.Reflection.SetFieldValue(skillLocator.primary, "_skillFamily", skillFamily);

            var newSkillFamily = skillLocator.primary.skillFamily;
            newSkillFamily.variants[0] = new SkillFamily.Variant
            {
                skillDef = skillDef,
                viewableNode = new ViewablesCatalog.Node(skillDef.skillNameToken, false, null)
            };

            R2API.ContentAddition.AddSkillFamily(newSkillFamily);
        }

        /// <summary>
        /// Builds the LSSJ secondary, a charged beam in the Secondary state. It has one stock, a
        /// 6-second cooldown and a kiCost of 0.2, and takes its keyword tokens from the def's own
        /// newKeywordTokens.
        /// </summary>
        private static void AddSecondaryLSSJ(SkillLocator skillLocator)
        {
            DBZSkillDef skillDef = ScriptableObject.CreateInstance<DBZSkillDef>();
            LanguageAPI.Add("BROLY_M2", "Gigantic Roar");
            LanguageAPI.Add("BROLY_M2_DESCRIPTION", "Charge a energy sphere to fire a powerful energy beam for <style=cIsDamage>120%</style> damage per hit.");

            skillDef.activationStateMachineName = "NoMovement";
            skillDef.activationState = new SerializableEntityStateType(typeof(Secondary));
            skillDef.baseMaxStock = 1;
            skillDef.baseRechargeInterval = 6f;
            skillDef.beginSkillCooldownOnSkillEnd = true;
            skillDef.canceledFromSprinting = false;
            skillDef.fullRestockOnAssign = true;
            skillDef.interruptPriority = InterruptPriority.Any;
            skillDef.isCombatSkill = true;
            skillDef.mustKeyPress = false;
            skillDef.cancelSprintingOnActivation = true;
            skillDef.rechargeStock = 1;
            skillDef.requiredStock = 1;
            skillDef.stockToConsume = 1;
            skillDef.icon = Assets.MainAssetBundle.LoadAsset<Sprite>("secondary");
            skillDef.skillDescriptionToken = "BROLY_M2_DESCRIPTION";
            skillDef.skillName = "BROLY_M2";
            skillDef.skillNameToken = "BROLY_M2";
            skillDef.kiCost = 0.2f;
            skillDef.keywordTokens = skillDef.newKeywordTokens;

            ContentAddition.AddSkillDef(skillDef);

            skillLocator.secondary = skillLocator.gameObject.AddComponent<GenericSkill>();
            var skillFamily = ScriptableObject.CreateInstance<SkillFamily>();
            skillFamily.variants = new SkillFamily.Variant[1];
            R2API.Utils.Reflection.SetFieldValue(skillLocator.secondary, "_skillFamily", skillFamily);

            var newSkillFamily = skillLocator.secondary.skillFamily;
            newSkillFamily.variants[0] = new SkillFamily.Variant
            {
                skillDef = skillDef,
                viewableNode = new ViewablesCatalog.Node(skillDef.skillNameToken, false, null)
            };

            R2API.ContentAddition.AddSkillFamily(newSkillFamily);
        }

        /// <summary>
        /// Builds the ki-charge utility shared by every form. isKiCharge marks it for the ki
        /// system, and zero stock settings leave it always usable.
        /// </summary>
        private static void AddUtility(SkillLocator skillLocator)
        {
            DBZSkillDef skillDef = ScriptableObject.CreateInstance<DBZSkillDef>();
            skillDef.activationStateMachineName = "NoMovement";
            skillDef.activationState = new SerializableEntityStateType(typeof(BaseKiState));
            skillDef.baseMaxStock = 0;
            skillDef.baseRechargeInterval = 0f;
            skillDef.beginSkillCooldownOnSkillEnd = true;
            skillDef.canceledFromSprinting = false;
            skillDef.fullRestockOnAssign = true;
            skillDef.interruptPriority = InterruptPriority.Any;
            skillDef.isCombatSkill = true;
            skillDef.mustKeyPress = false;
            skillDef.cancelSprintingOnActivation = true;
            skillDef.rechargeStock = 0;
            skillDef.requiredStock = 0;
            skillDef.stockToConsume = 0;
            skillDef.icon = Assets.MainAssetBundle.LoadAsset<Sprite>("utility");
            skillDef.skillDescriptionToken = "DBZ_KICHARGE_DESCRIPTION";
            skillDef.skillName = "DBZ_KICHARGE_NAME";
            skillDef.skillNameToken = "DBZ_KICHARGE_NAME";
            skillDef.isKiCharge = true;

            ContentAddition.AddSkillDef(skillDef);

            skillLocator.utility = skillLocator.gameObject.AddComponent<GenericSkill>();
            var skillFamily = ScriptableObject.CreateInstance<SkillFamily>();
            skillFamily.variants = new SkillFamily.Variant[1];
            R2API.Utils.Reflection.SetFieldValue(skillLocator.utility, "_skillFamily", skillFamily);

            var newSkillFamily = skillLocator.utility.skillFamily;
            newSkillFamily.variants[0] = new SkillFamily.Variant
            {
                skillDef = skillDef,
                viewableNode = new ViewablesCatalog.Node(skillDef.skillNameToken, false, null)
            };

            R2API.ContentAddition.AddSkillFamily(newSkillFamily);
        }

        /// <summary>
        /// Builds LSSJ's two specials. The default goes into the special slot. The alternate lives
        /// on an extra GenericSkill that is assigned to no SkillLocator slot, and a
        /// SkillSwitchBehaviour receives both defs.
        /// </summary>
        private static void AddSpecialsLSSJ(SkillLocator skillLocator)
        {
            SkillDef defaultSkillDef = null;
            SkillDef altSkillDef = null;

            LanguageAPI.Add("BROLY_SPEC", "Blast Meteor");
            LanguageAPI.Add("BROLY_SPEC_DESCRIPTION", "Surround yourself in a powerful energy orb that blocks projectiles and shoots homing ki blasts in all directions for <style=cIsDamage>200%</style> damage each.");

            DBZSkillDef skillDef = ScriptableObject.CreateInstance<DBZSkillDef>();
            skillDef.activationStateMachineName = "NoMovement";
            skillDef.activationState = new SerializableEntityStateType(typeof(Special));
            skillDef.baseMaxStock = 1;
            skillDef.baseRechargeInterval = 12f;
            skillDef.beginSkillCooldownOnSkillEnd = true;
            skillDef.canceledFromSprinting = false;
            skillDef.fullRestockOnAssign = true;
            skillDef.interruptPriority = InterruptPriority.Any;
            skillDef.isCombatSkill = true;
            skillDef.mustKeyPress = false;
            skillDef.cancelSprintingOnActivation = true;
            skillDef.rechargeStock = 1;
            skillDef.requiredStock = 1;
            skillDef.stockToConsume = 1;
            skillDef.icon = Assets.MainAssetBundle.LoadAsset<Sprite>("special");
            skillDef.skillDescriptionToken = "BROLY_SPEC_DESCRIPTION";
            skillDef.skillName = "BROLY_SPEC";
            skillDef.skillNameToken = "BROLY_SPEC";
            skillDef.kiCost = 0.55f;
            skillDef.keywordTokens = skillDef.newKeywordTokens;

            // A reference is kept so the switch list can be built after the skillDef variable is
            // reused for the alternate.
            defaultSkillDef = skillDef;

            ContentAddition.AddSkillDef(skillDef);

            skillLocator.special = skillLocator.gameObject.AddComponent<GenericSkill>();

            var skillFamily = ScriptableObject.CreateInstance<SkillFamily>();
            skillFamily.variants = new SkillFamily.Variant[1];
            R2API.Utils.Reflection.SetFieldValue(skillLocator.special, "_skillFamily", skillFamily);

            var newSkillFamily = skillLocator.special.skillFamily;
            newSkillFamily.variants[0] = new SkillFamily.Variant
            {
                skillDef = skillDef,
                viewableNode = new ViewablesCatalog.Node(skillDef.skillNameToken, false, null)
            };

            R2API.ContentAddition.AddSkillFamily(newSkillFamily);

            LanguageAPI.Add("BROLY_ALTSPEC", "Gigantic Catastrophe");
            LanguageAPI.Add("BROLY_ALTSPEC_DESCRIPTION", "Fire a powerful energy beam for <style=cIsDamage>180%</style> damage per hit and homing ki blasts forward for <style=cIsDamage>200%</style> damage each.");

            // skillDef is reassigned here. From this point it refers to the alternate def, which
            // is captured in altSkillDef.
            skillDef = ScriptableObject.CreateInstance<DBZSkillDef>();
            skillDef.activationStateMachineName = "NoMovement";
            skillDef.activationState = new SerializableEntityStateType(typeof(BaseSpecialAlt));
            skillDef.baseMaxStock = 1;
            skillDef.baseRechargeInterval = 12f;
            skillDef.beginSkillCooldownOnSkillEnd = true;
            skillDef.canceledFromSprinting = false;
            skillDef.fullRestockOnAssign = true;
            skillDef.interruptPriority = InterruptPriority.Any;
            skillDef.isCombatSkill = true;
            skillDef.mustKeyPress = false;
            skillDef.cancelSprintingOnActivation = true;
            skillDef.rechargeStock = 1;
            skillDef.requiredStock = 1;
            skillDef.stockToConsume = 1;
            skillDef.icon = Assets.MainAssetBundle.LoadAsset<Sprite>("specialalt");
            skillDef.skillDescriptionToken = "BROLY_ALTSPEC_DESCRIPTION";
            skillDef.skillName = "BROLY_ALTSPEC";
            skillDef.skillNameToken = "BROLY_ALTSPEC";
            skillDef.kiCost = 0.55f;
            skillDef.keywordTokens = skillDef.newKeywordTokens;

            altSkillDef = skillDef;

            ContentAddition.AddSkillDef(skillDef);

            // This GenericSkill isn't stored in any SkillLocator slot. Its only job is to hold the
            // alternate def's registered family.
            var altSpecial = skillLocator.gameObject.AddComponent<GenericSkill>();
            skillFamily = ScriptableObject.CreateInstance<SkillFamily>();
            skillFamily.variants = new SkillFamily.Variant[1];
            R2API.Utils.Reflection.SetFieldValue(altSpecial, "_skillFamily", skillFamily);

            var altSkillFamily = altSpecial.skillFamily;
            altSkillFamily.variants[0] = new SkillFamily.Variant
            {
                skillDef = skillDef,
                viewableNode = new ViewablesCatalog.Node(skillDef.skillNameToken, false, null)
            };

            R2API.ContentAddition.AddSkillFamily(altSkillFamily);

            var switchSkillBehaviour = skillLocator.gameObject.AddComponent<SkillSwitchBehaviour>();
            // The list order is default first, then alternate.
            switchSkillBehaviour.specialSkillDefList = new List<SkillDef> { defaultSkillDef, altSkillDef };
        }
    }
}

/*
 * Builds ready-to-use monsters from data templates and picks a display tint for a monster trait.
 * CreateInstance reads the template's monster type and hands off to one helper per concrete class.
 * Each helper creates two circles in the same physics world at the spawn point: a body fixture and
 * a larger or smaller hitbox. It then copies the template's names, sounds, timing and physics
 * settings onto the new monster, scales health by level, and applies the template's attributes
 * last. The helpers share no state, so each call yields an independent monster.
 */
using System;
using Microsoft.Xna.Framework;
using ZomDataTypes;

namespace ZomLib.Monsters
{
    public class MonsterUtil
    {
        /// <summary>
        /// Maps one attribute to a colour by switch. Any attribute without a case, and any value
        /// added to the enum later, falls through and stays white, so the result is never
        /// undefined. Explosive and ExtraFast both return yellow.
        /// </summary>
        public static Color GetTintFromAttributeType(MonsterAttributeType monsterAttribute)
        {
            var color = Color.White;

            switch (monsterAttribute)
            {
                case MonsterAttributeType.Explosive:
                    color = Color.Yellow;
                    break;
                case MonsterAttributeType.ExtraStrong:
                    color = Color.LightGreen;
                    break;
                case MonsterAttributeType.ImmuneToProjectile:
                    color = Color.DarkGray;
                    break;
                case MonsterAttributeType.ExtraFast:
                    color = Color.Yellow;
                    break;
                case MonsterAttributeType.ExtraHealth:
                    color = Color.OrangeRed;
                    break;
            }

            return color;
        }

        /// <summary>
        /// Entry point for spawning. It picks a helper only by template.MonsterType, so the
        /// template's other fields must fit that class; for example, ChargeSpeed is read only for
        /// Charger. The level is passed through unchanged and feeds the health formula in every
        /// helper.
        /// </summary>
        public static Monster CreateInstance(MonsterTemplate template, FarseerPhysics.Dynamics.World world, Vector2 position, int level, Random rand)
        {
            switch (template.MonsterType)
            {
                case MonsterTemplate.MonsterTypeEnum.Zombie:
                    return CreateZombie(template, world, position, level, rand);
                case MonsterTemplate.MonsterTypeEnum.Turret:
                    return CreateTurret(template, world, position, level, rand);
                case MonsterTemplate.MonsterTypeEnum.Charger:
                    return CreateCharger(template, world, position, level, rand);
                case MonsterTemplate.MonsterTypeEnum.ShieldMonster:
                    return CreateShieldMonster(template, world, position, level, rand);
                case MonsterTemplate.MonsterTypeEnum.Fairy:
                    return CreateFairy(template, world, position, level, rand);
                case MonsterTemplate.MonsterTypeEnum.DrOdious:
                    return CreateDrOdious(template, world, position, level, rand);

                // Any enum value without a helper ends up here, and the call throws a plain
                // Exception naming the type instead of returning null. Adding a new monster type
                // therefore needs both a helper and a case above.
                default:
                    {
                        throw new Exception("Unrecognized monster type: " + template.MonsterType);
                    }                    
            }

        }

        #region Monster creation helpers

        /// <summary>
        /// The helpers below all follow the same sequence, so this one carries the details. The
        /// body circle uses SizeRadius and takes part in movement and collisions. The hitbox circle
        /// uses RenderSizeRadius, the same radius later stored as SizeRadius on the monster. Both
        /// circles are made at density 1 at the same position.
        /// </summary>
        private static Monster CreateShieldMonster(MonsterTemplate template, FarseerPhysics.Dynamics.World world, Vector2 position, int level, Random rand)
        {
            var fixture = FarseerPhysics.Factories.FixtureFactory.CreateCircle(world, template.SizeRadius, 1f, position);
            var hitbox = new Hitbox(FarseerPhysics.Factories.FixtureFactory.CreateCircle(world, template.RenderSizeRadius, 1f, position));            

            var monster = new ShieldMonster(fixture, hitbox);

            monster.Name = template.Name;            
            monster.SpriteSheetIndexName = template.SpriteSheetIndexName;
            monster.AttackSpriteIndexName = template.AttackSpriteSheetIndexName;
            monster.CooldownSpriteIndexName = template.CooldownSpriteSheetIndexName;
            monster.Level = level;
            monster.WeaponName = template.WeaponName;
            monster.TreasureClass = template.TreasureClass;
            monster.ChampionTreasureClass = template.ChampionTreasureClass;
            // Health grows linearly with levels above BaseLevel, as a fraction of BaseHealth per
            // level. With BaseHealth 100, HealthIncreasePerLevel 0.5, BaseLevel 1 and level 3, the
            // bonus is 0.5 × 2 × 100 = 100, giving 200. A level below BaseLevel gives a negative
            // bonus. The cast truncates toward zero: BaseHealth 10, increase 0.25 and one level up
            // gives 2.5 → 2, so health is 12.
            monster.Health = template.BaseHealth + (int)(template.HealthIncreasePerLevel * ((float)(level - template.BaseLevel)) * (float)template.BaseHealth);
            // MaxHealth is copied from the already-scaled Health, so every monster spawns at full
            // health for its level.
            monster.MaxHealth = monster.Health;
            monster.MovementSpeed = template.MovementSpeed;
            monster.RotationSpeed = template.MaxRotationSpeed;
            monster.Bounces = template.Bounces;
            // The template has only one damping value, and it slows both movement and spinning by
            // the same amount.
            monster.Fixture.Body.LinearDamping = template.MovementDamping;
            monster.Fixture.Body.AngularDamping = template.MovementDamping;
            // Friction is fixed for every monster type and cannot be set from the template.
            monster.Fixture.Friction = 0.95f;
            // This is set after the fixture is created, so the template mass replaces the mass the
            // density-1 circle would give. Two monsters of different radius but equal template
            // Mass respond the same to pushes.
            monster.Fixture.Body.Mass = template.Mass;
            monster.WakeUpDelay = template.WakeUpDelay;
            monster.BloodColor = template.BloodColor;
            monster.TakeDamageCueName = template.TakeDamageCueName;
            monster.AttackCueName = template.AttackCueName;
            monster.DieCueName = template.DieCueName;
            monster.WakeUpCueName = template.WakeUpCueName;
            monster.SizeRadius = template.RenderSizeRadius;
            monster.AttackDelay = template.AttackDelay;
            monster.AttackCooldown = template.AttackCooldown;
            monster.MovementSpeed = template.MovementSpeed;

            // Attributes are added only after every stat has been copied, so whatever AddAttribute
            // does sees the final level-scaled Health and speeds. Each entry in the list is passed
            // in its own call, duplicates included.
            foreach (var monsterAttribute in template.Attributes)
                monster.AddAttribute(monsterAttribute);

            return monster;
        }

        /// <summary>
        /// Same sequence as CreateShieldMonster, but it constructs a Fairy. No extra stats are
        /// copied.
        /// </summary>
        private static Monster CreateFairy(MonsterTemplate template, FarseerPhysics.Dynamics.World world, Vector2 position, int level, Random rand)
        {
            var fixture = FarseerPhysics.Factories.FixtureFactory.CreateCircle(world, template.SizeRadius, 1f, position);
            var hitbox = new Hitbox(FarseerPhysics.Factories.FixtureFactory.CreateCircle(world, template.RenderSizeRadius, 1f, position));

            var monster = new Fairy(fixture, hitbox);
            
            monster.Name = template.Name;            
            monster.SpriteSheetIndexName = template.SpriteSheetIndexName;
            monster.AttackSpriteIndexName = template.AttackSpriteSheetIndexName;
            monster.CooldownSpriteIndexName = template.CooldownSpriteSheetIndexName;
            monster.Level = level;
            monster.WeaponName = template.WeaponName;
            monster.TreasureClass = template.TreasureClass;
            monster.ChampionTreasureClass = template.ChampionTreasureClass;
            // Same level formula as the other helpers; a change to health scaling has to be made
            // in all six.
            monster.Health = template.BaseHealth + (int)(template.HealthIncreasePerLevel * ((float)(level - template.BaseLevel)) * (float)template.BaseHealth);
            monster.MaxHealth = monster.Health;
            monster.MovementSpeed = template.MovementSpeed;
            monster.RotationSpeed = template.MaxRotationSpeed;
            monster.Bounces = template.Bounces;
            monster.Fixture.Body.LinearDamping = template.MovementDamping;
            monster.Fixture.Body.AngularDamping = template.MovementDamping;
            monster.Fixture.Friction = 0.95f;
            monster.Fixture.Body.Mass = template.Mass;
            monster.WakeUpDelay = template.WakeUpDelay;
            monster.BloodColor = template.BloodColor;
            monster.TakeDamageCueName = template.TakeDamageCueName;
            monster.AttackCueName = template.AttackCueName;
            monster.DieCueName = template.DieCueName;
            monster.WakeUpCueName = template.WakeUpCueName;
            monster.SizeRadius = template.RenderSizeRadius;
            monster.AttackDelay = template.AttackDelay;
            monster.AttackCooldown = template.AttackCooldown;
            monster.MovementSpeed = template.MovementSpeed;

            foreach (var monsterAttribute in template.Attributes)
                monster.AddAttribute(monsterAttribute);

            return monster;
        }

        /// <summary>
        /// Same sequence as CreateShieldMonster, but it constructs a Charger. It is the only helper
        /// that also reads ChargeSpeed from the template.
        /// </summary>
        private static Monster CreateCharger(MonsterTemplate template, FarseerPhysics.Dynamics.World world, Vector2 position, int level, Random rand)
        {
            var fixture = FarseerPhysics.Factories.FixtureFactory.CreateCircle(world, template.SizeRadius, 1f, position);
            var hitbox = new Hitbox(FarseerPhysics.Factories.FixtureFactory.CreateCircle(world, template.RenderSizeRadius, 1f, position));

            var monster = new Charger(fixture, hitbox);
            
            monster.Name = template.Name;            
            monster.SpriteSheetIndexName = template.SpriteSheetIndexName;
            monster.AttackSpriteIndexName = template.AttackSpriteSheetIndexName;
            monster.CooldownSpriteIndexName = template.CooldownSpriteSheetIndexName;
            monster.Level = level;
            monster.WeaponName = template.WeaponName;
            monster.TreasureClass = template.TreasureClass;
            monster.ChampionTreasureClass = template.ChampionTreasureClass;
            monster.Health = template.BaseHealth + (int)(template.HealthIncreasePerLevel * ((float)(level - template.BaseLevel)) * (float)template.BaseHealth);
            monster.MaxHealth = monster.Health;
            monster.MovementSpeed = template.MovementSpeed;
            monster.RotationSpeed = template.MaxRotationSpeed;
            monster.Bounces = template.Bounces;
            monster.Fixture.Body.LinearDamping = template.MovementDamping;
            monster.Fixture.Body.AngularDamping = template.MovementDamping;
            monster.Fixture.Friction = 0.95f;
            monster.Fixture.Body.Mass = template.Mass;
            monster.WakeUpDelay = template.WakeUpDelay;
            monster.BloodColor = template.BloodColor;
            monster.TakeDamageCueName = template.TakeDamageCueName;
            monster.AttackCueName = template.AttackCueName;
            monster.DieCueName = template.DieCueName;
            monster.WakeUpCueName = template.WakeUpCueName;
            monster.SizeRadius = template.RenderSizeRadius;
            monster.AttackDelay = template.AttackDelay;
            monster.AttackCooldown = template.AttackCooldown;
            monster.MovementSpeed = template.MovementSpeed;
            // Copied after the shared fields and before the attributes, so attributes see the
            // template's charge speed.
            monster.ChargeSpeed = template.ChargeSpeed;

            foreach (var monsterAttribute in template.Attributes)
                monster.AddAttribute(monsterAttribute);

            return monster;
        }

        /// <summary>
        /// Same sequence as CreateShieldMonster, but it constructs a DrOdious. The local variable
        /// is named turret, yet the object it holds is a DrOdious.
        /// </summary>
        private static Monster CreateDrOdious(MonsterTemplate template, FarseerPhysics.Dynamics.World world,Vector2 position, int level, Random rand)
        {
            var fixture = FarseerPhysics.Factories.FixtureFactory.CreateCircle(world, template.SizeRadius, 1f, position);
            var hitbox = new Hitbox(FarseerPhysics.Factories.FixtureFactory.CreateCircle(world, template.RenderSizeRadius, 1f, position));
            var turret = new DrOdious(fixture, hitbox);
            
            turret.Name = template.Name;            
            turret.SpriteSheetIndexName = template.SpriteSheetIndexName;
            turret.AttackSpriteIndexName = template.AttackSpriteSheetIndexName;
            turret.CooldownSpriteIndexName = template.CooldownSpriteSheetIndexName;
            turret.Level = level;
            turret.WeaponName = template.WeaponName;
            turret.TreasureClass = template.TreasureClass;
            turret.ChampionTreasureClass = template.ChampionTreasureClass;
            // Same level scaling as elsewhere; MaxHealth below is taken from this result.
            turret.Health = template.BaseHealth + (int)(template.HealthIncreasePerLevel * ((float)(level - template.BaseLevel)) * (float)template.BaseHealth);
            turret.MaxHealth = turret.Health;
            turret.MovementSpeed = template.MovementSpeed;
            turret.RotationSpeed = template.MaxRotationSpeed;
            turret.Bounces = template.Bounces;
            turret.Fixture.Body.LinearDamping = template.MovementDamping;
            turret.Fixture.Body.AngularDamping = template.MovementDamping;
            turret.Fixture.Friction = 0.95f;
            turret.Fixture.Body.Mass = template.Mass;
            turret.WakeUpDelay = template.WakeUpDelay;
            turret.BloodColor = template.BloodColor;
            turret.TakeDamageCueName = template.TakeDamageCueName;
            turret.AttackCueName = template.AttackCueName;
            turret.DieCueName = template.DieCueName;
            turret.WakeUpCueName = template.WakeUpCueName;
            turret.SizeRadius = template.RenderSizeRadius;
            turret.AttackDelay = template.AttackDelay;
            turret.AttackCooldown = template.AttackCooldown;
            turret.MovementSpeed = template.MovementSpeed;

            foreach (var monsterAttribute in template.Attributes)
                turret.AddAttribute(monsterAttribute);

            return turret;
        }

        /// <summary>
        /// Same sequence as CreateShieldMonster, but it constructs a Zombie, with no type-specific
        /// fields.
        /// </summary>
        private static Monster CreateZombie(MonsterTemplate template, FarseerPhysics.Dynamics.World world, Vector2 position, int level, Random rand)
        {
            var fixture = FarseerPhysics.Factories.FixtureFactory.CreateCircle(world, template.SizeRadius, 1f, position);
            var hitbox = new Hitbox(FarseerPhysics.Factories.FixtureFactory.CreateCircle(world, template.RenderSizeRadius, 1f, position));

            var monster = new Zombie(fixture, hitbox);
            
            monster.Name = template.Name;            
            monster.SpriteSheetIndexName = template.SpriteSheetIndexName;
            monster.AttackSpriteIndexName = template.AttackSpriteSheetIndexName;
            monster.CooldownSpriteIndexName = template.CooldownSpriteSheetIndexName;
            monster.Level = level;
            monster.WeaponName = template.WeaponName;
            monster.TreasureClass = template.TreasureClass;
            monster.ChampionTreasureClass = template.ChampionTreasureClass;
            // Level-scaled health as in the other helpers; for example, at level == BaseLevel the
            // bonus is zero and health equals BaseHealth.
            monster.Health = template.BaseHealth + (int)(template.HealthIncreasePerLevel * ((float)(level - template.BaseLevel)) * (float)template.BaseHealth);
            monster.MaxHealth = monster.Health;
            monster.MovementSpeed = template.MovementSpeed;
            monster.RotationSpeed = template.MaxRotationSpeed;
            monster.Bounces = template.Bounces;
            monster.Fixture.Body.LinearDamping = template.MovementDamping;
            monster.Fixture.Body.AngularDamping = template.MovementDamping;
            monster.Fixture.Friction = 0.95f;
            monster.Fixture.Body.Mass = template.Mass;
            monster.WakeUpDelay = template.WakeUpDelay;
            monster.BloodColor = template.BloodColor;
            monster.TakeDamageCueName = template.TakeDamageCueName;
            monster.AttackCueName = template.AttackCueName;
            monster.DieCueName = template.DieCueName;
            monster.WakeUpCueName = template.WakeUpCueName;
            monster.SizeRadius = template.RenderSizeRadius;
            monster.AttackDelay = template.AttackDelay;
            monster.AttackCooldown = template.AttackCooldown;
            monster.MovementSpeed = template.MovementSpeed;

            foreach (var monsterAttribute in template.Attributes)
                monster.AddAttribute(monsterAttribute);

            return monster;
        }
    
        /// <summary>
        /// Same sequence as CreateShieldMonster, but it constructs a Turret. Only the order of the
        /// sound and blood assignments differs, and since they are independent setters this has no
        /// effect.
        /// </summary>
        private static Monster CreateTurret(MonsterTemplate template, FarseerPhysics.Dynamics.World world,Vector2 position, int level, Random rand)
        {
            var fixture = FarseerPhysics.Factories.FixtureFactory.CreateCircle(world, template.SizeRadius, 1f, position);
            var hitbox = new Hitbox(FarseerPhysics.Factories.FixtureFactory.CreateCircle(world, template.RenderSizeRadius, 1f, position));
            var turret = new Turret(fixture, hitbox);
                        
            turret.Name = template.Name;            
            turret.SpriteSheetIndexName = template.SpriteSheetIndexName;
            turret.AttackSpriteIndexName = template.AttackSpriteSheetIndexName;
            turret.CooldownSpriteIndexName = template.CooldownSpriteSheetIndexName;
            turret.Level = level;
            turret.WeaponName = template.WeaponName;
            turret.TreasureClass = template.TreasureClass;
            turret.ChampionTreasureClass = template.ChampionTreasureClass;
            turret.Health = template.BaseHealth + (int)(template.HealthIncreasePerLevel * ((float)(level - template.BaseLevel)) * (float)template.BaseHealth);
            turret.MaxHealth = turret.Health;
            turret.MovementSpeed = template.MovementSpeed;
            turret.RotationSpeed = template.MaxRotationSpeed;
            turret.Bounces = template.Bounces;
            turret.Fixture.Body.LinearDamping = template.MovementDamping;
            turret.Fixture.Body.AngularDamping = template.MovementDamping;
            turret.Fixture.Friction = 0.95f;
            turret.Fixture.Body.Mass = template.Mass;
            turret.WakeUpDelay = template.WakeUpDelay;
            turret.TakeDamageCueName = template.TakeDamageCueName;
            turret.AttackCueName = template.AttackCueName;
            turret.DieCueName = template.DieCueName;
            turret.WakeUpCueName = template.WakeUpCueName;
            turret.BloodColor = template.BloodColor;
            turret.SizeRadius = template.RenderSizeRadius;
            turret.AttackDelay = template.AttackDelay;
            turret.AttackCooldown = template.AttackCooldown;
            turret.MovementSpeed = template.MovementSpeed;

            // As in every helper, attributes come last, after the mass and damping have been set
            // on the body.
            foreach (var monsterAttribute in template.Attributes)
                turret.AddAttribute(monsterAttribute);

            return turret;
        }

        #endregion

    }
}

/*
 * What a weapon needs from whoever holds it: the body, ammo, aim, muzzle, sound and character
 * damage bonuses, and a callback when it fires. Player and Monster implement it.
 */
using FarseerPhysics.Dynamics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using ZomLib.Stats;

namespace ZomLib.Weapons
{
    public interface IWeaponUser
    {
        Fixture Fixture { get; }

        void AddAmmo(AmmoTypeEnum ammoType, int num);
        int GetAmmo(AmmoTypeEnum ammoType);
        Vector2 GetAimingVector();
        AudioEmitter GetAudioEmitter();
        float GetCharacterAccuracyPenalty();
        float GetCharacterMeleeDamage();
        float GetCharacterRangeDamage();
        Vector2 GetLocalMuzzlePosition();
        Vector2 GetWorldMuzzlePosition();
        void OnFire(Weapon weapon);
    }
}

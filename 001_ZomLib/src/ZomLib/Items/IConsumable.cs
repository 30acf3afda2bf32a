/*
 * An item used up on pickup (ammo, medkits) instead of being carried.
 */
namespace ZomLib.Items
{
    public interface IConsumable
    {
        bool CanConsume(Player player);
        void Consume(Player player);
    }
}

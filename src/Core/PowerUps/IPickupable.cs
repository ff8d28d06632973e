/*
 * Something a tank can pick up; Pickup is given the tank that took it.
 */
namespace Core.PowerUps
{
    public interface IPickupable
    {
        void Pickup(TankMain tank);
    }
}

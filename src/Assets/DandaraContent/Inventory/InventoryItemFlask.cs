/*
 * Flask item whose effect is the player's UseFlask for its flaskType. It is usable only when a
 * flask is held and the player reports CanUseFlask.
 */
namespace Dandara.Inventory
{
    public class InventoryItemFlask : InventoryItem
    {
        public FlaskController.FlaskType flaskType;

        protected override bool ItemEffect()
        {
            return PersistentSingleton<GameManager>.instance.GetPlayer().UseFlask(flaskType);
        }

        public override bool IsCurrentlyAbleToBeUsed()
        {
            return base.IsCurrentlyAbleToBeUsed() && PersistentSingleton<GameManager>.instance.GetPlayer().CanUseFlask();
        }
    }
}

/*
 * A lantern abstract object registered under the Lantern object type. ObjectHooks tells it apart
 * from ordinary lanterns by this class and recolors it, and PlayerModule creates it when crafting.
 */
namespace FireLight.Objects
{
    internal class AbstractFireLantern : AbstractConsumable
    {
        public AbstractFireLantern(World world, PhysicalObject realizedObject, WorldCoordinate pos, EntityID ID, int originRoom, int placedObjectIndex, PlacedObject.ConsumableObjectData consumableData) : base(world, AbstractPhysicalObject.AbstractObjectType.Lantern, realizedObject, pos, ID, originRoom, placedObjectIndex, consumableData)
        {
        }

        public override string ToString()
        {
            return "";
        }
    }
}

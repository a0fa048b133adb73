namespace Refugees.Game.Entities
{
    /// <summary>
    /// Item slot of an ItemSelection; shows the item's sprite on the button image. The count is
    /// written into text by ItemSelection.
    /// </summary>
    public class SelectableItem : SelectableObject<Item>
    {
        public override void UpdateObject()
        {
            base.UpdateObject();

            if (obj != null && image != null)
                image.sprite = obj.GetSprite();
        }
    }
}

namespace Assets.IntenseTPS.Scripts.Inventory
{
    /// <summary>
    /// What an inventory item is; option listeners and the item menu pick items by it.
    /// </summary>
    public enum ItemType
    {
        Other,
        RangedWeapon,
        Throwable,
        Health,
        Projectile,
        WeaponPart
    }
}

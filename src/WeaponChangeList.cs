/// <summary>A weapon model of a weapon type and the unit's part it is bound to.</summary>
public class WeaponChangeList
{
    public string BindPartName;
    public string weaponAssetFileName;

    public WeaponChangeList(string bindPartName, string weaponAssetFileName)
    {
        BindPartName = bindPartName;
        this.weaponAssetFileName = weaponAssetFileName;
    }
}

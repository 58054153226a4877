/*
 * Supplies a freshly initialized Setting when no save exists, and after each load applies the
 * display mode and volume before writing the value back.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "Setting")]
public class SettingBundle : SaveBundle<Setting>
{
    protected override Setting CreateNewFile()
    {
        Setting setting = new Setting();
        setting.Init(false);
        return setting;
    }

    protected override void Load()
    {
        base.Load();

        value.UpdateDisplayMode();
        value.UpdateVolumn();

        Save();
    }
}

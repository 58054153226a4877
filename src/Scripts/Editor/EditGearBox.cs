/*
 * Gear box for the editor whose BGA setup hook does nothing.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class EditGearBox : GearBox 
{
    protected override void OnSetupBGA()
    {
    }
}

/// <summary>
/// Editor bundle setup: after the base Awake it initializes the resource, closet and user bundles
/// from their save paths, exposes their values and resets the gear position to 0; Start and
/// OnApplicationFocus are empty.
/// </summary>
public class EditBundlePackage : BundlePackage
{
    void Awake()
    {
        base.Awake();
        resourceBundle = _resourceBundle;

        _userClosetBundle.Init(Paths.KEY_SAVE_CLOSET, Paths.SAVE_CLOSET);
        _resourceBundle.Init();
        closet = _userClosetBundle.value;
        _userBundle.Init(Paths.KEY_SAVE_USER, Paths.SAVE_USER);
        user = _userBundle.value;
        setting.gearPosition = 0;
    }

    protected void Start()
    {
    }

    protected void OnApplicationFocus(bool focus)
    {
    }
}

using Eco.Gameplay.Players;

namespace ZenteZo.Helpers.Shortcuts;

/// <summary>
/// Client UI calls; the user must be online.
/// </summary>
public static class UI
{
    /// <summary>
    /// Asks the user's client to toggle the named panel, so it shows fresh values.
    /// </summary>
    public static void ToggleUI(string uiName, User user)
    {
        user.Player.RPC("ToggleUI", user.Client, uiName);
    }
}

using Asphalt.Api.Event;
using Asphalt.Api.Event.PlayerEvents;
using Eco.Gameplay.Players;
using ZenteZo.Entities;
using ZenteZo.Helpers;
using ZenteZo.Helpers.Display;
using BanType = ZenteZo.Depository.Defaults.BanType;

namespace ZenteZo.EventListeners.Events
{
    /// <summary>
    /// Enforces the temporary action bans: a muted player's chat lines, and tree chopping, mining
    /// and land claiming of players banned from them, are cancelled, and the player is told why.
    /// Claiming is also refused to players who have not accepted the rules while the rules module
    /// prevents it.
    /// </summary>
    public class PreventablesHandler
    {
        /// <summary>
        /// Commands are not chat, so a muted player can still use them.
        /// </summary>
        [EventHandler]
        public void OnSendMessage(PlayerSendMessageEvent evt)
        {
            if (!evt.Message.Text.StartsWith("/"))
            {
                Prevent(evt, BanType.Mute);
            }
        }

        [EventHandler]
        public void OnChopTree(PlayerChopTreeEvent evt)
        {
            Prevent(evt, BanType.WoodChopping);
        }

        [EventHandler]
        public void OnMine(PlayerMineEvent evt)
        {
            Prevent(evt, BanType.Mining);
        }

        [EventHandler]
        public void OnClaimProperty(PlayerClaimPropertyEvent evt)
        {
            if (Prevent(evt, BanType.Claiming))
            {
                return;
            }

            User user = evt.Player.User;
            if (ZenteZoPlugin.rulesSettings.PreventClaiming && !Players.AcceptedRules(user))
            {
                evt.Cancelled = true;
                Errors.Error(user, evt.GetType().Name, "You need to <color=yellow>accept rules</color> to play on this server. " +
                    "<color=#99ccff>Land claiming</color> is <color=red>disabled</color> until you do so.");
            }
        }

        /// <summary>
        /// Cancels the event when its player has a ban of this type. Returns whether it did. A
        /// lifted or finished ban stays in the list until the timer's next pass removes it, but
        /// no longer holds.
        /// </summary>
        static bool Prevent(PlayerEvent evt, BanType type)
        {
            User user = evt.Player.User;
            TempBan ban = Bans.GetActiveBan(type, user);
            if (ban == null || ban.Expired || (ban.Initiated && !ban.Active))
            {
                return false;
            }

            evt.Cancelled = true;
            Errors.ErrorUserPreventedDueBan(user, evt.GetType().Name, ban);
            return true;
        }
    }
}

/*
 * Builds the main menu's module list from session data and filters it for display. The constructor
 * adds entries in a fixed order: the built-in modules, one entry per dynamic page, an optional
 * ExorLive entry, then contacts and settings. GetVisibleModules picks one of two modes. Without
 * module configurations, it keeps the modules whose identifiers come from the VisibleModules enum
 * values, plus those flagged ShouldBeVisible. With configurations, it removes unconfigured modules
 * from the shared list itself and sorts the rest by the configured Order. Either way it makes sure
 * one returned entry is selected.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LoyaltyApp.Content.Booking;
using LoyaltyApp.Content.CalendarSynchronization;
using LoyaltyApp.Content.Commercial;
using LoyaltyApp.Content.Contacts;
using LoyaltyApp.Content.DynamicPage;
using LoyaltyApp.Content.Event;
using LoyaltyApp.Content.ExorLive;
using LoyaltyApp.Content.PunchCard;
using LoyaltyApp.Content.Settings;
using LoyaltyApp.Infrastructure.Helpers;
using LoyaltyApp.Infrastructure.Session;
using LoyaltyApp.Localization;
using Xamarin.Forms.Internals;

namespace LoyaltyApp.Content.Main
{
    public class ModuleVisibilityHandler
    {
        //zonder profiel moeten ze wel de settings page vinden dus er uit halen is niet echt een oplossing.
        private List<MainPageMenuItem> Modules { get; set; }

        /// <summary>
        /// Session data is read only here, so titles and the dynamic and ExorLive entries reflect
        /// the session at construction time. For example, logging in later does not change the
        /// settings title held by this instance.
        /// </summary>
        public ModuleVisibilityHandler(ISessionData sessionData)
        {
            this.Modules = new List<MainPageMenuItem>
            {
                new MainPageMenuItem
                {
                    // The news entry starts out selected, which makes it the default highlight
                    // whenever it survives filtering. Its ShouldBeVisible flag is false, so it
                    // still has to be listed or configured to appear.
                    Identifier = new Guid("729C1EDD-C4A5-4361-A3D5-DB18435D0DDD"),
                    Title = ResourceStrings.NewsAndEvents,
                    Icon = "Menu_News",
                    TargetType = typeof(EventsTabbedPage),
                    IsSelected = true,
                    AllowAnonymous = true
                },
                new MainPageMenuItem
                {
                    Identifier = new Guid("1C266831-7F3B-4C3A-A57B-DB9A0BDDB6FE"),
                    Title = ResourceStrings.MyBookings,
                    Icon = "Menu_Bookings",
                    TargetType = typeof(BookingsPage)
                },
                new MainPageMenuItem
                {
                    Identifier = new Guid("54EB49CA-FD31-4EAA-B022-34D31191561C"),
                    Title = ResourceStrings.OffersAndDeals,
                    Icon = "Menu_Offers",
                    TargetType = typeof(CommercialItemContainerPage)
                },
                new MainPageMenuItem
                {
                    Identifier = new Guid("BFA6F81C-B9A0-491C-955B-06F4B97D306B"),
                    Title = ResourceStrings.MyLoyaltyCards,
                    Icon = "Menu_Cards",
                    TargetType = typeof(PunchCardItemContainerPage)
                },
                new MainPageMenuItem
                {
                    Identifier = new Guid("170A3497-A826-4574-B9A2-E258AEBEF906"),
                    Title = ResourceStrings.CalendarSynchronization,
                    Icon = "Menu_Calendar",
                    TargetType = typeof(CalendarSynchronizationPage)
                }
            };

            // A null dynamic-page collection adds nothing. Dynamic pages carry ShouldBeVisible and
            // their own Guid, so both filtering modes keep them even without a matching listing or
            // configuration.
            if (sessionData.AppData.DynamicPages != null)
            {
                foreach (var dynamicPage in sessionData.AppData.DynamicPages)
                {
                    this.Modules.Add(new MainPageMenuItem
                    {
                        Identifier = dynamicPage.Guid,
                        Title = dynamicPage.Title,
                        Icon = dynamicPage.IconUrl,
                        TargetType = typeof(DynamicPage.DynamicPage),
                        ShouldBeVisible = true,
                        AllowAnonymous = true
                    });
                }
            }

            // A null ExorLiveModel counts as disabled. Even when this entry is added, it shows
            // only if it is listed or configured, because ShouldBeVisible stays false.
            if (sessionData.AppData.ExorLiveModel?.IsEnabled ?? false)
            {
                this.Modules.Add(new MainPageMenuItem
                {
                    Identifier = new Guid("88D8124C-7D59-4B1F-AE29-19CAF9AADC5B"),
                    Title = ResourceStrings.ExorLivePage_ExorLive,
                    Icon = "Menu_ExorLive",
                    TargetType = typeof(ExorLivePage)
                });
            }

            this.Modules.Add(
                new MainPageMenuItem
                {
                    Identifier = new Guid("42B67695-5A6B-48F8-810A-F6F4FD6200D1"),
                    Title = ResourceStrings.ContactsPage_Contacts,
                    Icon = "Menu_About",
                    TargetType = typeof(ContactsPage),
                    AllowAnonymous = true
                }
            );

            // Settings is always kept by both modes through ShouldBeVisible. The separator marks
            // it off as the last entry, and its title switches between settings and log in
            // depending on whether the account is authenticated.
            this.Modules.Add(
                new MainPageMenuItem
                {
                    Identifier = new Guid("BEBB7EBC-0635-4208-B64F-15CE38FAD69D"),
                    Title = sessionData.Account.IsAuthenticated
                        ? ResourceStrings.SettingsPage_Settings
                        : ResourceStrings.SettingsPage_LogIn,
                    Icon = "Menu_Account",
                    TargetType = typeof(SettingsPage),
                    HasSeparator = true,
                    ShouldBeVisible = true,
                }
            );
        }

        /// <summary>
        /// Returns the entries to show. The configured mode also changes this.Modules itself, by
        /// removing items and rewriting Order, so the effects carry over into later calls.
        /// </summary>
        public List<MainPageMenuItem> GetVisibleModules(AppDataSession appData)
        {
            // A null configuration list and an empty one both take this VisibleModules path.
            if (!(appData.LoyaltyAppModuleConfigurations?.Any() ?? false))
            {
                // Values that are not defined members of ModuleType are dropped before the cast,
                // so an unknown module number is simply ignored.
                var visibleModuleTypes = appData.VisibleModules
                    .Where(x => Enum.IsDefined(typeof(ModuleType), x))
                    .Select(v => (ModuleType)v)
                    .ToList();

                // Each listed ModuleType member is mapped to the Guid in its
                // ModuleIdentifierAttribute; that Guid must equal a menu item's Identifier to make
                // the item show.
                var moduleIdentifiers = visibleModuleTypes.Select(e => e.GetAttributeOfType<ModuleIdentifierAttribute>().Identifier).ToList();
                // Filtering keeps the constructor's order; no sorting happens in this mode.
                var visibleModules = this.Modules
                    .Where(m => m.ShouldBeVisible || moduleIdentifiers.Contains(m.Identifier))
                    .ToList();

                // If no kept entry is selected, for example because the news entry was filtered
                // out, the first kept entry becomes selected. An empty result is returned
                // unchanged.
                if (visibleModules.Any() && !visibleModules.Any(r => r.IsSelected))
                {
                    visibleModules.First().IsSelected = true;
                }

                return visibleModules;
            }

            // Normally the configured menu items can be removed completely from the list, but this introduces a bug when showing the menu later.
            // The immediately removed menu items should be added back into the menu.
            List<MainPageMenuItem> invisibleMenuItems = new List<MainPageMenuItem>();
            // Items are only collected here and removed after the loop, because removing from
            // this.Modules while enumerating it would throw an InvalidOperationException.
            foreach (var module in this.Modules)
            {
                var configuredModule = appData.LoyaltyAppModuleConfigurations.FirstOrDefault(x => x.Guid == module.Identifier);
                // Unconfigured items flagged ShouldBeVisible, such as dynamic pages and settings,
                // are kept and keep their current Order.
                if (configuredModule == null && !module.ShouldBeVisible)
                {
                    invisibleMenuItems.Add(module);
                }
                else if (configuredModule != null)
                {
                    // The configured Order is written onto the shared item, so it persists into
                    // later calls.
                    module.Order = configuredModule.Order;
                }
            }

            invisibleMenuItems.ForEach(x => this.Modules.Remove(x));
            // An Order of 0 is treated as unset and pushed to the end; this includes a
            // configuration that explicitly sets 0. For example, with news configured as 1 and
            // offers as 2, an unconfigured settings entry becomes int.MaxValue and sorts last.
            this.Modules.Where(x => x.Order == 0).ForEach(x => x.Order = int.MaxValue);

            // OrderBy is stable, so entries with equal Order, such as several at int.MaxValue,
            // keep their constructor order.
            var orderedModules = this.Modules.OrderBy(x => x.Order).ToList();

            // Same selection fallback as the unconfigured path.
            if (orderedModules.Any() && !orderedModules.Any(r => r.IsSelected))
            {
                orderedModules.First().IsSelected = true;
            }

            return orderedModules;
        }
    }

    /// <summary>
    /// Attached to ModuleType members so that GetVisibleModules can map an enum value to a menu
    /// item's Identifier.
    /// </summary>
    public class ModuleIdentifierAttribute : Attribute
    {
        public Guid Identifier { get; set; }

        /// <summary>
        /// The string is parsed when the attribute is instantiated, so a malformed Guid string
        /// fails at lookup time with a FormatException.
        /// </summary>
        public ModuleIdentifierAttribute(string identifier)
        {
            this.Identifier = new Guid(identifier);
        }
    }
}

/*
 * Produces a JSON snapshot of the menu entries currently shown. It resolves
 * ModuleVisibilityHandler and the session, asks for the modules visible under the session's app
 * data, and turns each one into a MenuItemModel before serializing.
 */
using System.Collections.Generic;
using System.Linq;
using LoyaltyApp.Content.Main;
using LoyaltyApp.Localization;
using Newtonsoft.Json;
using TinyIoC;

namespace LoyaltyApp.Infrastructure.Session
{
    public static class BackdoorMethodHelpers
    {
        public static string GetMenuItems()
        {
            var moduleService = TinyIoCContainer.Current.Resolve<ModuleVisibilityHandler>();

            var session = TinyIoCContainer.Current.Resolve<ISessionData>();

            // The flags come from comparing titles with localized strings, so they depend on the
            // active language. The item order follows GetVisibleModules.
            var modulesVisible = moduleService.GetVisibleModules(session.AppData).Select(x => new MenuItemModel
            {
                Name = x.Title,
                IsLogin = x.Title == ResourceStrings.SettingsPage_LogIn,
                LastSelected = x.Title == ResourceStrings.CalendarSynchronization,
            }).ToList();

            var model = new MenuModel
            {
                MenuItems = modulesVisible,
            };

            // With default settings, the output looks like
            // {"MenuItems":[{"Name":"…","IsLogin":false,"LastSelected":false}]}.
            return JsonConvert.SerializeObject(model);
        }
    }

    public class MenuModel
    {
        public List<MenuItemModel> MenuItems { get; set; }
    }

    public class MenuItemModel
    {
        public string Name { get; set; }

        public bool IsLogin { get; set; }

        public bool LastSelected { get; set; }
    }
}

/*
 * Identifies one sub-module of a module configuration by its Guid.
 */
using System;
namespace LoyaltyApp.Infrastructure.Services.LoyaltyAppSetup
{
    public class LoyaltyAppSubModuleConfigurationModel
    {
        public Guid SubModuleGuid { get; set; }
    }
}

/*
 * Configures one module by its Guid, with an integer Order and a list of its sub-module
 * configurations.
 */
using System;
using System.Collections.Generic;
namespace LoyaltyApp.Infrastructure.Services.LoyaltyAppSetup
{
    public class LoyaltyAppModuleConfigurationModel
    {
        public Guid Guid { get; set; }
        public int Order { get; set; }
        public List<LoyaltyAppSubModuleConfigurationModel> LoyaltyAppSubModuleConfigurations { get; set; }
    }
}

/*
 * Holds an event's basic data: its Guid, name, description and a list of image URLs.
 */
using System;
using System.Collections.Generic;

namespace LoyaltyApp.Infrastructure.Services.Event
{
    public class LoyaltyAppEventBaseModel
    {
        public Guid Guid { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public List<string> ImageUrls { get; set; }

    }
}

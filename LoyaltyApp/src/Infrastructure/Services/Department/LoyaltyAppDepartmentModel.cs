/*
 * Describes a department as plain data: its identity, contact details and culture name, plus lists
 * of dated opening hours and per-site-type URL pairs built from the classes below.
 */
using System;
using System.Collections.Generic;
namespace LoyaltyApp.Infrastructure.Services.Department
{
    public class LoyaltyAppDepartmentModel
    {
        public int Id { get; set; }
        public Guid Guid { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }

        public string City { get; set; }
        public string Address { get; set; }
        public string PhoneNumber { get; set; }
        public string CompanyNumber { get; set; }
        public string Email { get; set; }
        public string CenterUrl { get; set; }
        public string ImageUrl { get; set; }
        public string CultureName { get; set; }
        public List<OpeningHours> OpeningHours { get; set; }
        public List<SiteUrlConfiguration> SiteUrlConfigurations { get; set; }

    }

    /// <summary>
    /// Hours is a list, so one date can carry several separate intervals.
    /// </summary>
    public class OpeningHours
    {
        public DateTime Date { get; set; }
        public List<HourInterval> Hours { get; set; }
    }
    public class HourInterval
    {
        /// <summary>
        /// From and To are TimeSpan values, and this class enforces no order between them.
        /// </summary>
        public TimeSpan From { get; set; }
        public TimeSpan To { get; set; }
    }
    public class SiteUrlConfiguration
    {
        /// <summary>
        /// Pairs a start URL and an end URL with one site type; a department can hold several of
        /// these through its list.
        /// </summary>
        public SiteTypeEnum SiteType { get; set; }
        public string StartUrl { get; set; }
        public string EndtUrl { get; set; }
    }
}

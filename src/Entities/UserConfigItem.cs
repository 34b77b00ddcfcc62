/*
 * Collects both apps' user data in one object. The collections and nested objects start empty
 * rather than null, so readers can enumerate them without null checks unless something assigns
 * null.
 */
using System.Collections.Generic;
using com.albedex.fendaria.HTTP;

namespace com.albedex.fendaria.Entities
{
    /// <summary>
    /// The configuration the server sends for the logged user: HTTPGetConfig fills the EASY_LUNCH
    /// part (role, profile, tickets), HTTPGetConfigDayLunch the DAY_LUNCH part (services, days).
    /// </summary>
    public class UserConfigItem
    {
        public string Name { get; set; }
        public string Surname { get; set; }
        public string Code { get; set; }
        public string Place { get; set; }

        /// <summary>
        /// Falls back to the profile's names when Name is null or empty, so Name "" with a profile
        /// Name "A" and Surname "B" gives "A B". A set Name with a null Surname ends in a space.
        /// </summary>
        public string FullName => string.IsNullOrEmpty(Name)
            ? Profile.Name + " " + Profile.Surname
            : Name + " " + Surname;

        // DAY_LUNCH
        public string SchoolCode { get; set; }
        public string SchoolDescription { get; set; }
        public string ClassCode { get; set; }
        public string ClassDescription { get; set; }
        public string DayRefezione { get; set; }
        public List<ServiceItem> Services { get; set; } = new List<ServiceItem>();
        public List<string> DaysHoliday { get; set; } = new List<string>();
        public List<DayBookedConfig> DaysBooked { get; set; } = new List<DayBookedConfig>();
        public BalanceItem Balance { get; set; } = new BalanceItem();
        public bool ActiveNote { get; set; }

        // EASY_LUNCH
        public string RoleName { get; set; }
        public string TicketID { get; set; }
        public string SupplyPointID { get; set; }
        public ProfileItem Profile { get; set; } = new ProfileItem();
        public List<TicketItem> Tickets { get; set; } = new List<TicketItem>();
        /// <summary>
        /// One ticket description per line; with no tickets this is an empty string.
        /// </summary>
        public string TicketsDescription => string.Join("\n", Tickets.Select(t => t.Description));

        public VirtualBadgeItem VirtualBadge { get; set; } = new VirtualBadgeItem();
    }

    /// <summary>
    /// A service of the site: its id, its description and MaxHour as text.
    /// </summary>
    public class ServiceItem
    {
        public int ID { get; set; }
        public string Description { get; set; }
        public string MaxHour { get; set; }
    }

    /// <summary>
    /// The user's virtual badge: whether it is active, and its code.
    /// </summary>
    public class VirtualBadgeItem
    {
        public bool Active { get; set; }
        public string Code { get; set; }
    }

    /// <summary>
    /// The EASY_LUNCH employee profile; the badge scan reply reuses it for the owner of the scanned
    /// badge.
    /// </summary>
    public class ProfileItem
    {
        public string Name { get; set; }
        public string Surname { get; set; }
        public string NumeroMatricola { get; set; }
        public string Division { get; set; }
        public string Department { get; set; }
        public double Balance { get; set; }
    }
}

/*
 * Holds a location record also seen through summary and lookup views. The summary view reads its
 * location id from Identifier and its active flag from IsVisible.
 */
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;

namespace VALNEVIK.Huxley.Data
{
    public class Location : ILocation, ILocationSummary, ILocationLookup, ILocationDetailLookup
    {
        public int Id { get; set; }
        public bool IsNew => Id == 0;
        public string Identifier { get; set; }
        public string Name { get; set; }
        public bool IsVisible { get; set; } = true;
        public bool CannotSell { get; set; }
        public bool IsPrimary { get; set; }
        public int ChangeCtr { get; set; }
        /// <summary>
        /// Inverse of the stored CannotSell flag, so a new location can sell by default.
        /// </summary>
        public bool CanSell => !CannotSell;
        string ILocationSummary.LocationId => Identifier;
        bool ILocationSummary.IsActive => IsVisible;
    }
}

/*
 * Fetches Earthquake lists from one agency or around a point, with a reload flag, a last-date
 * cursor and a minimum magnitude.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Sismologia.Shared.Models;

namespace Sismologia.Shared.Interfaces
{
    public interface IFetchEarthquakes
    {
        Task<List<Earthquake>> FetchAPI(string agency, bool reload, DateTime? last, float minGrados = 0);

        Task<List<Earthquake>> FetchNearbyAPI(int distancia, double lat, double lng, bool reload, DateTime? last, float minGrados);
    }
}

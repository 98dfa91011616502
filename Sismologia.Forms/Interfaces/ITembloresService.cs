/*
 * Loads quake lists by source; TembloresModel passes recargar true for a fresh first page, and
 * last for pages of older quakes.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Sismologia.Forms.Models;

namespace Sismologia.Forms.Interfaces
{
    public interface ITembloresService
    {
        Task<List<Temblor>> ObtenerTemblores(string fuente, bool recargar = false, int distancia = 0, double lat = 0, double lng = 0, float magnitudMinima = 0, DateTime? last = null);
    }
}

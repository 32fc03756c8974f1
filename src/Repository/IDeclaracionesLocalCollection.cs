/*
 * Contract for the asynchronous query whose items the POST endpoint returns.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace TorviNix.S1.PDN.Repository
{
    public interface IDeclaracionesLocalCollection
    {
        Task<List<Object>> ObtenerFiltrado();
    }
}

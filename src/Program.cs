/*
 * Sets up the web host and its one endpoint. MongoDBRepositoryLocal and ProcesarPrivados are
 * registered once for the whole process, and DeclaracionesLocalCollection is created anew for each
 * request. POST /v2/declaraciones returns either a single page of everything ObtenerFiltrado
 * yields or, if any item is an error, a 400.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using TorviNix.S1.PDN.Models;
using TorviNix.S1.PDN.Repository;

namespace TorviNix.S1.PDN
{
    public class Program
    {
        public static void Main(string[] args)
        {
            var builder = WebApplication.CreateBuilder(args);
            builder.Services.AddHttpContextAccessor();
            builder.Services.AddSingleton<IMongoDBRepository, MongoDBRepositoryLocal>();
            builder.Services.AddSingleton<IProcesarPrivados, ProcesarPrivados>();
            builder.Services.AddScoped<IDeclaracionesLocalCollection, DeclaracionesLocalCollection>();

            var app = builder.Build();
            app.MapPost("/v2/declaraciones", async (IDeclaracionesLocalCollection declaraciones) =>
            {
                List<object> resultados = await declaraciones.ObtenerFiltrado();
                // One ResError anywhere in the list makes the whole response a 400, and the body
                // is the list exactly as ObtenerFiltrado returned it.
                if (resultados.OfType<ResError>().Any())
                {
                    return Results.Json(resultados, statusCode: StatusCodes.Status400BadRequest);
                }
                // No paging is done. With 3 items this gives Page 1, PageSize 3, Total 3 and no
                // next page; with none, PageSize and Total are 0.
                var paginacion = new pagination { Page = 1, PageSize = resultados.Count, Total = resultados.Count, hasNextPage = false };
                return Results.Ok(new InterDeclaracionesPatrimoniales { pagination = paginacion, results = resultados });
            });
            app.Run();
        }
    }
}

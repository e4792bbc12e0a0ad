using System;
using System.IO;
using System.Linq;
using Microsoft.AspNetCore.Builder;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Cada prueba: el stand-in del backend en 127.0.0.1 con los datos de las pruebas, y la escena del ejemplo.
public abstract class Prueba : IDisposable
{
    private readonly WebApplication servidor;
    protected readonly Escena escena;

    protected Prueba()
    {
        string datos = Path.Combine(AppContext.BaseDirectory, "datos-pruebas.json");
        // Port 0 lets the system pick a free port. The real address can only be read from Urls
        // after StartAsync has finished.
        servidor = Servidor.Crear(new[] { "--urls", "http://127.0.0.1:0", "--datos", datos });
        servidor.StartAsync().Wait();
        // API_URL is process-wide, and tests also change the current directory, which is why test
        // parallelization is disabled for the assembly.
        Environment.SetEnvironmentVariable("API_URL", servidor.Urls.First());
        escena = new Escena();
    }

    // Lo que hace el usuario, y luego los frames hasta que no quede corrutina pendiente.
    protected void Hacer(Action accion)
    {
        accion();
        escena.EjecutarFrames();
    }

    protected ApiController Api => escena.Api;
    protected DataManager Datos => escena.DataManager;
    protected string UltimoModal => escena.Modales.Last();

    public void Dispose()
    {
        servidor.StopAsync().Wait();
    }
}

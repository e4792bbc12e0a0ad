// El arranque: arma la escena y lee comandos de la entrada estándar, uno por línea;
// después de cada uno corre frames hasta que no quede corrutina pendiente.
using System;

public static class Programa
{
    public static void Main()
    {
        var escena = new Escena();
        string linea;
        while ((linea = Console.ReadLine()) != null)
        {
            linea = linea.Trim();
            if (linea.Length == 0 || linea.StartsWith("#"))
                continue;
            Console.WriteLine("> " + linea);
            try
            {
                Console.Write(escena.Ejecutar(linea));
            }
            catch (Exception ex)
            {
                Console.WriteLine("Error: " + (ex.InnerException ?? ex).Message);
            }
            escena.EjecutarFrames();
        }
    }
}

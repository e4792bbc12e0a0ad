// Stand-ins de StandaloneFileBrowser (SFB) y del widget DatePicker.
using System;
using System.IO;
using UnityEngine;

namespace SFB
{
    public static class StandaloneFileBrowser
    {
        // Aquí no hay escritorio: responde como un usuario que acepta el nombre propuesto en la carpeta actual.
        public static string SaveFilePanel(string title, string directory, string defaultName, string extension)
        {
            string carpeta = string.IsNullOrEmpty(directory) ? Directory.GetCurrentDirectory() : directory;
            return Path.Combine(carpeta, defaultName + "." + extension);
        }
    }
}

// Widget de selección de fecha: guarda la fecha elegida.
public class DatePicker : MonoBehaviour
{
    public DateTime SelectedDate = DateTime.Today;

    public int GetSelectedMonth() => SelectedDate.Month;

    public int GetSelectedYear() => SelectedDate.Year;
}

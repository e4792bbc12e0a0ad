/*
 * Page arithmetic only: callers slice their own list with the start and end indices, and move
 * between pages with the two step methods.
 */
using System;

// Reparte una lista de "total" elementos en páginas de "porPagina"; las páginas se cuentan desde 1.
public class Paginacion
{
    public int PaginaActual { get; private set; } = 1;
    public int TotalPaginas { get; }

    private readonly int total;
    private readonly int porPagina;

    public Paginacion(int total, int porPagina)
    {
        this.total = total;
        this.porPagina = porPagina;
        // Ceiling division: 25 items at 10 per page give (25 + 9) / 10 = 3 pages, and 0 items give
        // 0, which Math.Max raises to one page.
        TotalPaginas = Math.Max(1, (total + porPagina - 1) / porPagina);
    }

    public bool EsPrimeraPagina()
    {
        return PaginaActual == 1;
    }

    public bool EsUltimaPagina()
    {
        return PaginaActual == TotalPaginas;
    }

    public int ObtenerIndiceInicio()
    {
        return (PaginaActual - 1) * porPagina;
    }

    /// <summary>
    /// The end index is exclusive. On page 3 of 25 items at 10 per page, the start is 20 and the
    /// end is Math.Min(30, 25) = 25.
    /// </summary>
    public int ObtenerIndiceFinal()
    {
        return Math.Min(ObtenerIndiceInicio() + porPagina, total);
    }

    /// <summary>
    /// Stays on the last page instead of going past it.
    /// </summary>
    public void SiguientePagina()
    {
        if (!EsUltimaPagina())
            PaginaActual++;
    }

    /// <summary>
    /// Stays on page 1 instead of going below it.
    /// </summary>
    public void PaginaAnterior()
    {
        if (!EsPrimeraPagina())
            PaginaActual--;
    }
}

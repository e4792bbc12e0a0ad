/*
 * Plain serializable data: the current branch and cash register, and the per-day totals and
 * withdrawals that the cash-register queries fill in.
 */
using System;

[Serializable]
public class Sucursal
{
    public int id;
}

[Serializable]
public class Caja
{
    public int Id;
}

[Serializable]
public class TotalesRecaudadosPorDiaViewModel
{
    public DateTime Fecha;
    public decimal Efectivo;
    public decimal TarjetaDebito;
    public decimal TarjetaCredito;
    public decimal TransferenciaBancaria;
    public decimal CuentaCorriente;
    public decimal Cheque;
    public decimal TotalRecaudado;
}

[Serializable]
public class RetiroResultViewModel
{
    public decimal Monto;
}

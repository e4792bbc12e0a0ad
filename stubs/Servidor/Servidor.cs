// Stand-in del backend de la tienda: la API que llama ApiController, en memoria.
// Se siembra con un JSON (datos.json junto al programa, u otro con --datos RUTA) y escucha en localhost
// (la dirección es la configuración --urls; por defecto http://localhost:5000). Todo se calcula de esos datos
// y de lo que guardaron las llamadas anteriores. Responde en el sobre que lee el cliente:
// {"success":true,"mensaje":...,"objetoGenerico":...} o {"success":false,"error":...}.
using System.Text.Json.Nodes;
using MiniExcelLibs;

public static class Servidor
{
    private static readonly string[] Medios = { "Efectivo", "TarjetaDebito", "TarjetaCredito", "TransferenciaBancaria", "CuentaCorriente", "Cheque" };
    private static readonly string[] Columnas = { "codigoInterno", "codigoProveedor", "codigoReferencia", "nombreCorto", "descripcionProducto", "idMarca", "idOrigen", "medida" };
    private const string Xlsx = "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet";

    public static void Main(string[] args)
    {
        Crear(args).Run();
    }

    public static WebApplication Crear(string[] args)
    {
        WebApplicationBuilder builder = WebApplication.CreateBuilder(args);
        builder.Logging.AddFilter("Microsoft.AspNetCore", LogLevel.Warning);
        WebApplication app = builder.Build();
        var datos = JsonNode.Parse(File.ReadAllText(app.Configuration["datos"] ?? Path.Combine(AppContext.BaseDirectory, "datos.json")))!.AsObject();
        JsonArray L(string coleccion) => datos[coleccion]!.AsArray();
        JsonNode? Buscar(string coleccion, int id) => L(coleccion).FirstOrDefault(x => (int)x!["id"]! == id);
        IEnumerable<JsonNode> DeProducto(string coleccion, int idProducto, int idSucursal) =>
            L(coleccion).Where(x => (int)x!["idProducto"]! == idProducto && (int)x["idSucursal"]! == idSucursal)!;
        JsonArray Filtrar(string coleccion, Func<JsonNode, bool> condicion) =>
            new JsonArray(L(coleccion).Where(x => condicion(x!)).Select(x => x!.DeepClone()).ToArray());
        bool DelMes(JsonNode x, int idSucursal, int idCaja, int mes, int anio)
        {
            DateTime fecha = DateTime.Parse((string)x["fecha"]!);
            return (int)x["idSucursal"]! == idSucursal && (int)x["idCaja"]! == idCaja && fecha.Month == mes && fecha.Year == anio;
        }

        // Sin Id (o Id 0): se agrega con un Id nuevo; con Id: se modifica ese.
        JsonObject AltaOModificacion(string coleccion, string campoNombre, string entidad, JsonObject modelo)
        {
            if (string.IsNullOrWhiteSpace((string?)modelo[campoNombre]))
                return Error("El campo " + campoNombre + " es obligatorio.");
            int id = (int?)modelo["id"] ?? 0;
            if (id == 0)
            {
                modelo["id"] = L(coleccion).Select(x => (int)x!["id"]!).DefaultIfEmpty(0).Max() + 1;
                L(coleccion).Add(modelo);
                return Exito("Alta de " + entidad + " " + modelo["id"] + " realizada.", modelo.DeepClone());
            }
            JsonNode? actual = Buscar(coleccion, id);
            if (actual == null)
                return Error("No existe " + entidad + " con id " + id + ".");
            foreach (var (clave, valor) in modelo)
                actual[clave] = valor?.DeepClone();
            return Exito("Modificación de " + entidad + " " + id + " realizada.", actual.DeepClone());
        }

        JsonObject AltaProducto(JsonObject modelo)
        {
            string? codigo = (string?)modelo["codigoInterno"];
            if (((int?)modelo["id"] ?? 0) == 0 && L("productos").Any(p => (string?)p!["codigoInterno"] == codigo))
                return Exito("Advertencia: el código interno " + codigo + " ya existe; el producto no se agregó.");
            return AltaOModificacion("productos", "nombreCorto", "producto", modelo);
        }

        string? ProductoDesconocido(IEnumerable<JsonObject> lineas) =>
            lineas.Where(m => Buscar("productos", (int)m["idProducto"]!) == null).Select(m => "No existe el producto " + m["idProducto"] + ".").FirstOrDefault();

        void RegistrarNegocio(JsonObject negocio)
        {
            negocio["fecha"] = DateTime.Now;
            L("negocios").Add(negocio);
        }

        app.MapGet("/api/Producto/ListarTodosLosProductos", () => Exito("Productos listados.", L("productos").DeepClone()));

        app.MapPost("/api/Producto/TraerProductosNegocio", (JsonObject cuerpo) =>
        {
            int idSucursal = (int)Camel(cuerpo)["idSucursal"]!;
            JsonNode? sucursal = Buscar("sucursales", idSucursal);
            if (sucursal == null)
                return Error("No existe la sucursal " + idSucursal + ".");
            var lista = new JsonArray();
            foreach (JsonNode? producto in L("productos"))
            {
                JsonObject fila = producto!.DeepClone().AsObject();
                int idProducto = (int)producto["id"]!;
                JsonNode? negocio = DeProducto("negocios", idProducto, idSucursal).LastOrDefault();
                JsonNode? stock = DeProducto("stock", idProducto, idSucursal).FirstOrDefault();
                fila["precio"] = negocio?["precio"]?.DeepClone() ?? 0;
                fila["totalStock"] = stock?["cantidad"]?.DeepClone();
                fila["nombreUbicacion"] = stock?["ubicacion"]?.DeepClone();
                fila["idUbicacionStock"] = stock?["idUbicacion"]?.DeepClone();
                fila["nombreSucursal"] = sucursal["nombre"]!.DeepClone();
                lista.Add(fila);
            }
            return Exito("Productos de la sucursal listados.", lista);
        });

        app.MapPost("/api/Producto/AltaOModificacionProducto", (JsonObject cuerpo) => AltaProducto(Camel(cuerpo)));

        app.MapPost("/api/Producto/CargaMasivaProductos", (JsonArray cuerpo) =>
        {
            int cargados = 0;
            foreach (JsonNode? producto in cuerpo)
            {
                JsonObject respuesta = AltaProducto(Camel(producto!.AsObject()));
                if ((bool)respuesta["success"]! && !((string)respuesta["mensaje"]!).StartsWith("Advertencia:"))
                    cargados++;
            }
            return Exito("Carga masiva: " + cargados + " productos cargados, " + (cuerpo.Count - cargados) + " omitidos.");
        });

        app.MapGet("/api/Producto/GenerarPlanillaCargaMasiva", () =>
            Results.File(Planilla(new[] { Columnas.ToDictionary(c => c, c => (object?)c) }, false), Xlsx, "PlantillaCargaMasivaProductos.xlsx"));

        app.MapGet("/api/Producto/GenerarPlanillaProductosExistentes", () =>
            Results.File(Planilla(L("productos").Select(p => Columnas.Prepend("id").ToDictionary(c => c, c => (object?)p![c]?.ToString())), true), Xlsx, "ProductosExistentes.xlsx"));

        app.MapGet("/api/Marca/ListarMarcas", () => Exito("Marcas listadas.", L("marcas").DeepClone()));
        app.MapPost("/api/Marca/AltaOModificacionMarca", (JsonObject cuerpo) => AltaOModificacion("marcas", "nombre", "marca", Camel(cuerpo)));
        app.MapGet("/api/Medida/ListarMedidas", () => Exito("Medidas listadas.", L("medidas").DeepClone()));
        app.MapPost("/api/Medida/AltaOModificacionMedida", (JsonObject cuerpo) => AltaOModificacion("medidas", "unidadMedida", "medida", Camel(cuerpo)));
        app.MapGet("/api/Origen/ListarOrigenes", () => Exito("Orígenes listados.", L("origenes").DeepClone()));
        app.MapPost("/api/Origen/AltaOModificacionOrigen", (JsonObject cuerpo) => AltaOModificacion("origenes", "nombre", "origen", Camel(cuerpo)));

        app.MapPost("/api/Negocio/AltaNegocio", (JsonObject cuerpo) =>
        {
            JsonObject negocio = Camel(cuerpo);
            string? error = ProductoDesconocido(new[] { negocio });
            if (error != null)
                return Error(error);
            RegistrarNegocio(negocio);
            return Exito("Negocio registrado.");
        });

        // Cada línea registra su precio y suma su cantidad al stock de la sucursal.
        app.MapPost("/api/Negocio/CargarNegocioFactura", (JsonArray cuerpo) =>
        {
            List<JsonObject> lineas = cuerpo.Select(x => Camel(x!.AsObject())).ToList();
            string? error = ProductoDesconocido(lineas);
            if (error != null)
                return Error(error);
            foreach (JsonObject linea in lineas)
            {
                int idProducto = (int)linea["idProducto"]!, idSucursal = (int)linea["idSucursal"]!;
                JsonNode? stock = DeProducto("stock", idProducto, idSucursal).FirstOrDefault();
                if (stock == null)
                    L("stock").Add(stock = new JsonObject { ["idProducto"] = idProducto, ["idSucursal"] = idSucursal, ["cantidad"] = 0 });
                stock["cantidad"] = (int)stock["cantidad"]! + (int)linea["cantidad"]!;
                RegistrarNegocio(linea);
            }
            return Exito(lineas.Count + " líneas de factura cargadas.");
        });

        app.MapGet("/api/Negocio/ObtenerUltimoNegocio", (int idProducto, int idSucursal) =>
        {
            JsonNode? negocio = DeProducto("negocios", idProducto, idSucursal).LastOrDefault();
            return negocio == null
                ? Error("No hay negocios del producto " + idProducto + " en la sucursal " + idSucursal + ".")
                : Exito("Último negocio.", negocio.DeepClone());
        });

        app.MapGet("/api/Documento/ObtenerDocumentosPorTipoYSucursal", (int idSucursal, int idTipoDocumento) =>
            Exito("Documentos listados.", Filtrar("documentos", d => (int)d["idSucursal"]! == idSucursal && (int)d["idTipoDocumento"]! == idTipoDocumento)));

        app.MapGet("/api/Documento/ObtenerDocumentosPorTipos", (int idSucursal, int[] tipos) =>
            Exito("Documentos listados.", Filtrar("documentos", d => (int)d["idSucursal"]! == idSucursal && tipos.Contains((int)d["idTipoDocumento"]!))));

        // Los pagos del mes sumados por día y medio de pago; TotalRecaudado es su suma.
        app.MapGet("/api/Pago/ObtenerTotalesRecaudadosPorDiaYCaja", (int idSucursal, int mes, int anio, int idCaja) =>
        {
            var dias = new JsonArray();
            foreach (var dia in L("pagos").Where(p => DelMes(p!, idSucursal, idCaja, mes, anio)).GroupBy(p => DateTime.Parse((string)p!["fecha"]!).Date).OrderBy(g => g.Key))
            {
                var fila = new JsonObject { ["fecha"] = dia.Key };
                foreach (string medio in Medios)
                    fila[char.ToLower(medio[0]) + medio[1..]] = dia.Where(p => (string?)p!["medioPago"] == medio).Sum(p => (decimal)p!["monto"]!);
                fila["totalRecaudado"] = dia.Sum(p => (decimal)p!["monto"]!);
                dias.Add(fila);
            }
            return Exito("Totales del mes.", dias);
        });

        app.MapGet("/api/Retiro/TraerRetirosPorMesYCaja", (int idSucursal, int idCaja, int mes, int anio) =>
            Exito("Retiros del mes.", Filtrar("retiros", r => DelMes(r, idSucursal, idCaja, mes, anio))));

        return app;
    }

    private static JsonObject Exito(string mensaje, JsonNode? objeto = null)
    {
        return new JsonObject { ["success"] = true, ["mensaje"] = mensaje, ["objetoGenerico"] = objeto };
    }

    private static JsonObject Error(string error)
    {
        return new JsonObject { ["success"] = false, ["error"] = error };
    }

    // El cliente envía los nombres en PascalCase; los datos se guardan en camelCase.
    private static JsonObject Camel(JsonObject modelo)
    {
        return new JsonObject(modelo.Select(kv => KeyValuePair.Create(char.ToLower(kv.Key[0]) + kv.Key[1..], kv.Value?.DeepClone())));
    }

    private static byte[] Planilla(IEnumerable<Dictionary<string, object?>> filas, bool conEncabezado)
    {
        var memoria = new MemoryStream();
        memoria.SaveAs(filas, conEncabezado);
        return memoria.ToArray();
    }
}

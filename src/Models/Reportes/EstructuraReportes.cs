/*
 * Models for reports: a report row built from the capture fields, parameter types for the
 * conversion and report queries, an average result, and a conversion result row. All dates are
 * strings.
 */
namespace Api.Models.Reportes
{
    /// <summary>
    /// Repeats the Captura fields except the numeric Capturista, keeping only NombreCapturista. It
    /// adds Estatus text next to IdEstatus, plus Token and RespuestaMensaje, the same pair of
    /// fields found on TokenP.
    /// </summary>
    public class EstructuraReportes
    {
        public int IdCaptura { get; set; }
        public string Folio { get; set; }
        public string Nombre { get; set; }
        public int Cuenta { get; set; }
        public string ProductoUP { get; set; }
        public string Correo { get; set; }
        public string Celular { get; set; }
        public string TelefonoFijo { get; set; }
        public string TelefonoTrabajo { get; set; }
        public string FechaCaptura { get; set; }
        public int Costo { get; set; }
        public string FlagActividad { get; set; }
        public string BancoEmisor { get; set; }
        public string CondicionTDCAdicional { get; set; }
        public string SegRevolvencia { get; set; }
        public int Saldo { get; set; }
        public string Propension { get; set; }
        public int Antiguedad { get; set; }
        public int LimiteCredito { get; set; }
        public int Incremento { get; set; }
        public bool Adicional { get; set; }
        public string Comentario { get; set; }
        public string MSI { get; set; }
        public bool Agendado { get; set; }
        public string TipoBase { get; set; }
        public string FechaSanitizacion { get; set; }
        public string FechaCapturista { get; set; }
        public string NombreCapturista { get; set; }
        public string Estatus { get; set; }
        public int IdEstatus { get; set; }
        public string Token { get; set; }
        public string RespuestaMensaje { get; set; }

    }

    /// <summary>
    /// Has the same fields as ReporteReferidos: a start date and end date as strings, plus a branch
    /// id.
    /// </summary>
    public class ParametrosConversiones
    {
        public string FechaInicio { get; set; }
        public string FechaFin { get; set; }
        public int IdSucursales { get; set; }
    }

    /// <summary>
    /// Extends the conversion parameters with a capturista id and a numeric report type.
    /// </summary>
    public class ParametrosReportes
    {
        public string FechaInicio { get; set; }
        public string FechaFin { get; set; }
        public int Capturista { get; set; }
        public int IdSucursales { get; set; }
        public int Tipo { get; set; }
    }

    public class PromedioReporte
    {
        /// <summary>
        /// A double, so fractional averages survive; for example, scores of 3 and 4 give 3.5 rather
        /// than 3.
        /// </summary>
        public double Promedio { get; set; }
    }

    /// <summary>
    /// Every field is a string, including Capturista, which is an int in the other models.
    /// </summary>
    public class RespuestaConversiones
    {
        public string FolioFico { get; set; }
        public string ReferenciaDratarel { get; set; }
        public string Capturista { get; set; }
        public string ProductoCapturista { get; set; }
        public string FechaCapturista { get; set; }
        public string Validador { get; set; }
        public string ProductoValidador { get; set; }
        public string FechaValidador { get; set; }
        public string Estatus { get; set; }
        public string NombreSucursal { get; set; }
        public string TipoBase { get; set; }
    }
}

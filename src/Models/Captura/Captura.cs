/*
 * Defines the capture record that the controller accepts and returns, plus a row that links a
 * capture, a user and a product by numeric ids.
 */
namespace Api.Models.Captura
{
    /// <summary>
    /// Bound from JSON on insert and update and serialized back in query responses. Dates are plain
    /// strings, so binding neither parses nor validates them. Amounts such as Costo, Saldo and
    /// LimiteCredito are ints, so fractional values in the incoming JSON will not bind to them.
    /// </summary>
    public class Captura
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
        public int IdEstatus { get; set; }
        public string TipoBase { get; set; }
        public string FechaSanitizacion { get; set; }
        public string FechaCapturista { get; set; }
        public int Capturista { get; set; }
        public string NombreCapturista { get; set; }
    }

    /// <summary>
    /// All links are plain int ids, with the date kept as a string.
    /// </summary>
    public class CapturaProductos
    {
        public int Captura { get; set; }
        public int Usuario { get; set; }
        public int Producto { get; set; }
        public string Fecha { get; set; }
    }
}

// Stand-in for the outside SMS gateway that MensajesContext sends text messages through; the real
// one can't be had here. Written from MensajesContext's call alone: it takes the JSON request
// {auth, phone, msg, id}, refuses a missing auth, a malformed phone or an empty msg, gives each
// accepted message an id, and answers the JSON that Respuesta reads: status, description (an
// object) and error. It sends nothing. Start it with --urls at the address appsettings.json names.
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;

var app = WebApplication.Create(args);
int ultimoId = 0;

app.MapPost("/", (Solicitud solicitud) =>
{
    string motivo = string.IsNullOrWhiteSpace(solicitud.auth) ? "auth missing"
        : !Regex.IsMatch(solicitud.phone ?? "", @"^\+?[0-9]{10,15}$") ? "phone must have 10 to 15 digits"
        : string.IsNullOrWhiteSpace(solicitud.msg) ? "msg empty"
        : null;
    if (motivo != null)
    {
        return Results.Json(new { status = false, description = new JsonObject { ["message"] = motivo }, error = true },
            statusCode: StatusCodes.Status400BadRequest);
    }

    var descripcion = new JsonObject
    {
        ["message_id"] = Interlocked.Increment(ref ultimoId),
        ["phone"] = solicitud.phone,
        ["id"] = solicitud.id,
        ["characters"] = solicitud.msg.Length,
        ["message"] = "queued"
    };
    return Results.Json(new { status = true, description = descripcion, error = false });
});

app.Run();

record Solicitud(string auth, string phone, string msg, string id);

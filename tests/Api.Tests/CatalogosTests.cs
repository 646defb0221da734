/*
 * Checks the catalog endpoints for roles, role views, views, statuses, questions, branches,
 * positions and the referrals report through the shared Cliente fixture. Each test creates its own
 * uniquely named rows and finds them again by id or name, since other rows may already exist. Some
 * endpoints wrap their data under Result, others under respuesta, Roles or Sucursales, and the
 * tests follow each shape.
 */
using System.Linq;
using System.Net;
using Xunit;

namespace Api.Tests
{
    public class CatalogosTests : IClassFixture<Cliente>
    {
        private readonly Cliente api;

        public CatalogosTests(Cliente api)
        {
            this.api = api;
        }

        [Fact]
        public void RoleIsInsertedListedByIdAndUpdated()
        {
            string nombre = Cliente.Unico("Rol ");
            // InsertaRol answers with the new id under id, and a new role starts active.
            int id = api.Ok("Roles/InsertaRol", new { Rol = nombre, IdAplicacion = 1 }).Value<int>("id");
            Assert.True(id > 0);
            var rol = api.Ok("Roles/ObtieneRoles", new { IdRol = id, IdAplicacion = 1 })["Roles"].Single();
            Assert.Equal(nombre, rol.Value<string>("Rol"));
            Assert.True(rol.Value<bool>("Activo"));

            api.Ok("Roles/ActualizaRol", new { IdRol = id, Rol = nombre + " b", Activo = false });
            // IdRol 0 lists every role of application 1, so the updated role is picked out by id.
            rol = api.Ok("Roles/ObtieneRoles", new { IdRol = 0, IdAplicacion = 1 })["Roles"].Single(r => r.Value<int>("IdRol") == id);
            Assert.Equal(nombre + " b", rol.Value<string>("Rol"));
            Assert.False(rol.Value<bool>("Activo"));

            // An update without a Rol name is expected to fail with status 500.
            Assert.Equal(HttpStatusCode.InternalServerError, api.Post("Roles/ActualizaRol", new { IdRol = id, Activo = true }).Estado);
        }

        [Fact]
        public void RoleViewsAreGrantedOnceAndRemoved()
        {
            int id = api.Ok("Roles/InsertaRol", new { Rol = Cliente.Unico("Rol "), IdAplicacion = 1 }).Value<int>("id");
            api.Ok("Roles/InsertaRolVista", new { IdRol = id, IdVista = 2 });
            api.Ok("Roles/InsertaRolVista", new { IdRol = id, IdVista = 5 });
            // Granting view 5 a second time still answers OK. After view 2 is removed, exactly one
            // entry for view 5 remains, so a repeated grant adds no duplicate.
            api.Ok("Roles/InsertaRolVista", new { IdRol = id, IdVista = 5 });
            api.Ok("Roles/EliminaRolVista", new { IdRol = id, IdVista = 2 });

            var vistas = api.Ok("Vistas/ObtieneVistasPorRol", new { IdRol = id })["Result"];
            Assert.Equal(new[] { 5 }, vistas.Select(v => v.Value<int>("IdVista")));
        }

        [Fact]
        public void SeededViewsStatusesAndQuestionsAreListed()
        {
            var vistas = api.Ok("Vistas/ObtieneVistas", new { IdAplicacion = 1 })["Result"];
            Assert.Contains(vistas, v => v.Value<string>("NombreVista") == "Captura");
            // Statuses and questions come under respuesta rather than Result. Status 2 is Venta,
            // the status that CapturasTests gives a sold capture.
            var estatus = api.Ok("Estatus/ObtieneEstatus", new { })["respuesta"];
            Assert.Contains(estatus, e => e.Value<int>("IdEstatus") == 2 && e.Value<string>("Nombre") == "Venta");
            var preguntas = api.Ok("Preguntas/ObtienePreguntas", new { })["respuesta"];
            Assert.NotEmpty(preguntas);
            // Every listed question must carry a positive Calificacion.
            Assert.All(preguntas, p => Assert.True(p.Value<int>("Calificacion") > 0));
        }

        [Fact]
        public void BranchIsInsertedAndRenamed()
        {
            string nombre = Cliente.Unico("Sucursal ");
            int id = api.CreaSucursal(nombre);
            api.Ok("Sucursales/ActualizaSucursal", new { IdSucursales = id, NombreSucursal = nombre + " b" });

            var sucursales = api.Ok("Sucursales/ObtieneSucursales", new { IdAplicacion = 1 })["Sucursales"];
            Assert.Equal(nombre + " b", sucursales.Single(s => s.Value<int>("IdSucursales") == id).Value<string>("NombreSucursal"));

            // Inserting a branch with no name is expected to fail with status 500.
            Assert.Equal(HttpStatusCode.InternalServerError, api.Post("Sucursales/InsertaSucursal", new { IdAplicacion = 1 }).Estado);
        }

        [Fact]
        public void PositionIsInsertedListedByIdAndUpdated()
        {
            string nombre = Cliente.Unico("Puesto ");
            api.Ok("Puestos/InsertaPuesto", new { Puesto = nombre, IdAplicacion = 1 });
            // InsertaPuesto's answer is not read for an id. Instead, the new position is found by
            // its unique name in the full list, requested with IdPuesto 0.
            var puesto = api.Ok("Puestos/ObtienePuestos", new { IdPuesto = 0, IdAplicacion = 1 })["respuesta"]
                .Single(p => p.Value<string>("Puesto") == nombre);
            int id = puesto.Value<int>("IdPuesto");
            Assert.True(puesto.Value<bool>("Activo"));

            api.Ok("Puestos/ActualizaPuesto", new { IdPuesto = id, Puesto = nombre + " b", Activo = false });
            puesto = api.Ok("Puestos/ObtienePuestos", new { IdPuesto = id, IdAplicacion = 1 })["respuesta"].Single();
            Assert.Equal(nombre + " b", puesto.Value<string>("Puesto"));
            Assert.False(puesto.Value<bool>("Activo"));
        }

        [Fact]
        public void ReferralsReportKeepsTheBranchAndTheRange()
        {
            // Two branches, each with one user, so the report can be checked to leave out the
            // other branch's referral.
            int sucursal = api.CreaSucursal(Cliente.Unico("Sucursal ")), otra = api.CreaSucursal(Cliente.Unico("Sucursal "));
            int capturista = api.CreaUsuario(Cliente.Unico("u"), sucursal), otro = api.CreaUsuario(Cliente.Unico("u"), otra);
            api.Ok("Referidos/InsertaReferidos", new { Nombre = "Referido uno", Celular = "5511112222", IdEstatus = 4, Capturista = capturista });
            api.Ok("Referidos/InsertaReferidos", new { Nombre = "Referido otro", Celular = "5533334444", IdEstatus = 1, Capturista = otro });

            var referidos = api.Ok("Referidos/ObtieneReferidos", new { FechaInicio = Cliente.Hoy, FechaFin = Cliente.Hoy, IdSucursales = sucursal })["respuesta"];
            var referido = Assert.Single(referidos);
            Assert.Equal("Referido uno", referido.Value<string>("Nombre"));
            // IdEstatus 4 comes back by its status name, "Volver a llamar", in the report.
            Assert.Equal("Volver a llamar", referido.Value<string>("Estatus"));
            Assert.StartsWith(Cliente.Hoy, referido.Value<string>("FechaCapturista"));

            // A range that ends before the referrals were made returns nothing, so the date filter
            // applies as well as the branch filter.
            Assert.Empty(api.Ok("Referidos/ObtieneReferidos", new { FechaInicio = "2020-01-01", FechaFin = "2020-01-31", IdSucursales = sucursal })["respuesta"]);
        }
    }
}

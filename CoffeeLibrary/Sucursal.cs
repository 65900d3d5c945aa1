namespace CoffeeLibrary
{
    /// <summary>
    /// Una sucursal, como la lista la tabla dbo.Sucursales del servidor central.
    /// </summary>
    public class Sucursal
    {
        public int ID { get; set; }
        public string Nombre { get; set; }
    }
}

namespace Interfaces
{
    /// <summary>
    /// Receives the sign-in service's notices; the library's caller hands it in.
    /// </summary>
    public interface INotificacionEntidad
    {
    }
}

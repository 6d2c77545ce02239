namespace BRAROZO.Payroll.Migration.Products.Teltatro.Models
{
    /// <summary>
    /// A resource of the Teltatro API and the endpoints that create, change, read, list and delete it.
    /// </summary>
    public interface IRestable
    {
        string URL { get; }
        string PostAPIEndPoint { get; }
        string PutAPIEndPoint { get; }
        string GetAPIEndPoint { get; }
        string GetAllAPIEndPoint { get; }
        string DeleteAPIEndPoint { get; }
    }

    /// <summary>
    /// A resource that carries the id the API gave it.
    /// </summary>
    public interface ICanReturnId
    {
        System.Guid? Id { get; }
    }
}

namespace BRAROZO.Payroll.Migration.Products.Teltatro
{
    /// <summary>
    /// The error body the Teltatro API answers a refused request with.
    /// </summary>
    public class ApiException
    {
        public string Error { get; set; }
    }
}

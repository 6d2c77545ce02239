using System.Collections.Generic;

namespace BRAROZO.Payroll.Migration.CommonAPI.Repositories
{
    /// <summary>
    /// Rows of one table; the filters are table storage filter strings.
    /// </summary>
    public interface IRepository<T>
    {
        void Add(T item);
        void Update(T item);
        T Get(string filter);
        IEnumerable<T> All(string filter);
        void Delete(T item);
    }
}

/*
 * A generic store of entities of type T, each addressed by a string id, with get, add, update,
 * upsert and remove.
 */
namespace Besst.DataAccess.Repositories
{
	public interface IRepository<T> where T : class
	{
		T GetById(string id);

		void Add(string id, T entity);

		void Update(string id, T entity);

		void Upsert(string id, T entity);

		void Remove(string id);
	}
}

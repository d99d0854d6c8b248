/*
 * Wraps one LiteDB collection as a repository keyed by string id, passing each operation straight
 * to that collection.
 */
using Besst.DataAccess.Repositories;
using LiteDB;

namespace Besst.Core.DataAccess.LiteDb
{
	public class Repository<T> : IRepository<T> where T : class
	{
		private readonly ILiteCollection<T> _collection;

		public Repository(ILiteCollection<T> collection)
		{
			_collection = collection;
		}

		public T GetById(string id)
		{
			return _collection.FindById(id);
		}

		public void Add(string id, T entity)
		{
			_collection.Insert(id, entity);
		}

		public void Update(string id, T entity)
		{
			_collection.Update(id, entity);
		}

		public void Upsert(string id, T entity)
		{
			// Upsert inserts when the id is absent and replaces when present, covering both Add
			// and Update.
			_collection.Upsert(id, entity);
		}

		public void Remove(string id)
		{
			_collection.Delete(id);
		}
	}
}

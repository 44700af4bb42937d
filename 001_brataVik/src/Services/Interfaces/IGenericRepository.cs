/*
 * Declares table access for one model type, limited to BaseModel types with a parameterless
 * constructor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using brataVik.Models;

namespace brataVik.Services.Interfaces
{
    /// <summary>
    /// Local table access for one model type.
    /// </summary>
    public interface IGenericRepository<TModel> where TModel : BaseModel, new()
    {
        Task InsertAsync(TModel model);

        Task InsertRangeAsync(IEnumerable<TModel> models);

        Task RemoveAsync(TModel model);

        Task RemoveAllAsync();

        Task UpdateAsync(TModel model);

        Task<List<TModel>> GetAllAsync();

        /// <summary>
        /// Returns an IQueryable, which ChatRoomService and ContactService finish with
        /// FirstOrDefault or ToList after awaiting.
        /// </summary>
        Task<IQueryable<TModel>> GetAsync(Expression<Func<TModel, bool>> filter);

        Task<TModel> GetByIdAsync(Guid id);

        Task<TModel> GetWithChildrenByIdAsync(Guid id);

        Task<int> CountAllAsync();

        /// <summary>
        /// The services here test existence as a count above zero.
        /// </summary>
        Task<int> CountAsync(Expression<Func<TModel, bool>> filter);

        /// <summary>
        /// The orderBy key decides which matching row counts as last.
        /// </summary>
        Task<TModel> LastOrDefaultAsync<TParam>(Expression<Func<TModel, bool>> filter, Expression<Func<TModel, TParam>> orderBy);
    }
}

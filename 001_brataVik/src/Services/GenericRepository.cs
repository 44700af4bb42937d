/*
 * Gives typed create, read, update, delete and count operations for one model type over the local
 * database service passed to the constructor, which every call shares. Each public method checks
 * its argument with EnsureThat, throwing on a null argument or default Guid before reaching the
 * database. It then forwards to the matching service method. The constructor blocks until the
 * service has created its tables. GetByIdAsync and LastOrDefaultAsync post-process the service
 * results in memory.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using EnsureThat;
using brataVik.Helpers;
using brataVik.Models;
using brataVik.Services.Interfaces;
using Microsoft.Extensions.Logging;

namespace brataVik.Services
{
    public class GenericRepository<TModel> : IGenericRepository<TModel> where TModel : BaseModel, new()
    {
        private readonly ILocalDatabaseService _localDatabaseService;
        private readonly ILogger _logger;

        public GenericRepository(ILocalDatabaseService localDatabaseService)
        {
            Ensure.That(localDatabaseService, nameof(localDatabaseService)).IsNotNull();

            _localDatabaseService = localDatabaseService;

            _logger = LoggingHelper.Log();

            // Blocks the constructor until table creation finishes, so a repository is never
            // handed out before its tables exist. GetAwaiter().GetResult() rethrows the original
            // exception rather than an AggregateException.
            Task.Run(async () => await CreateTablesAsync()).GetAwaiter().GetResult();
        }

        public async Task InsertAsync(TModel model)
        {
            Ensure.That(model, nameof(model)).IsNotNull();

            await _localDatabaseService.InsertAsync(model);
        }

        public async Task InsertRangeAsync(IEnumerable<TModel> models)
        {
            Ensure.That(models, nameof(models)).IsNotNull();

            await _localDatabaseService.InsertRangeAsync(models);
        }

        public async Task RemoveAsync(TModel model)
        {
            Ensure.That(model, nameof(model)).IsNotNull();

            await _localDatabaseService.RemoveAsync(model);
        }

        public async Task RemoveAllAsync()
        {
            await _localDatabaseService.RemoveAllAsync<TModel>();
        }

        public async Task UpdateAsync(TModel model)
        {
            Ensure.That(model, nameof(model)).IsNotNull();

            await _localDatabaseService.UpdateAsync(model);
        }

        public async Task<List<TModel>> GetAllAsync()
        {
            return await _localDatabaseService.GetAllAsync<TModel>();
        }

        public async Task<IQueryable<TModel>> GetAsync(Expression<Func<TModel, bool>> filter)
        {
            Ensure.That(filter, nameof(filter)).IsNotNull();

            return (await _localDatabaseService.GetAsync(filter)).AsQueryable();
        }

        public async Task<TModel> GetByIdAsync(Guid id)
        {
            // IsNotDefault rejects the default Guid, so that id throws instead of querying.
            Ensure.That(id, nameof(id)).IsNotDefault();

            // Returns the first matching row, or null when no row has this id.
            return (await _localDatabaseService.GetAsync<TModel>(x => x.Id == id)).FirstOrDefault();
        }

        public async Task<TModel> GetWithChildrenByIdAsync(Guid id)
        {
            Ensure.That(id, nameof(id)).IsNotDefault();

            return await _localDatabaseService.GetWithChildrenByIdAsync<TModel>(id);
        }

        public async Task<int> CountAllAsync()
        {
            return await _localDatabaseService.CountAllAsync<TModel>();
        }

        public async Task<int> CountAsync(Expression<Func<TModel, bool>> filter)
        {
            Ensure.That(filter, nameof(filter)).IsNotNull();

            return await _localDatabaseService.CountAsync(filter);
        }

        public async Task<TModel> LastOrDefaultAsync<TParam>(Expression<Func<TModel, bool>> filter, Expression<Func<TModel, TParam>> orderBy)
        {
            Ensure.That(filter, nameof(filter)).IsNotNull();

            IQueryable<TModel> query = (await _localDatabaseService.GetAsync(filter)).AsQueryable();

            // Without orderBy, the last row in the order GetAsync returned is taken. With it, rows
            // are sorted ascending and the last holds the largest key: keys 3, 1, 2 yield the row
            // with 3.
            if (orderBy != null)
            {
                query = query.OrderBy(orderBy);
            }

            return query.LastOrDefault();
        }

        private async Task CreateTablesAsync()
        {
            await _localDatabaseService.CreateTablesAsync();
        }
    }
}

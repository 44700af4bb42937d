/*
 * Declares the SQLite store: creating, clearing and dropping tables, generic insert, remove,
 * update, query and count, and a maintenance call. The generic methods carry the same BaseModel
 * and new() constraint as IGenericRepository, so a repository can pass its model type straight
 * through.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Threading.Tasks;
using brataVik.Models;

namespace brataVik.Services.Interfaces
{
    /// <summary>
    /// The app's local SQLite database.
    /// </summary>
    public interface ILocalDatabaseService
    {
        Task CreateTablesAsync();

        Task DeleteAllDataAsync();

        Task DropAllTables();

        Task InsertAsync<T>(T model) where T : BaseModel, new();

        Task InsertRangeAsync<T>(IEnumerable<T> models) where T : BaseModel, new();

        Task RemoveAsync<T>(T model) where T : BaseModel, new();

        Task RemoveAllAsync<T>() where T : BaseModel, new();

        Task UpdateAsync<T>(T model) where T : BaseModel, new();

        /// <summary>
        /// Returns a List, while IGenericRepository.GetAsync returns an IQueryable.
        /// </summary>
        Task<List<T>> GetAsync<T>(Expression<Func<T, bool>> filter) where T : BaseModel, new();

        Task<List<T>> GetAllAsync<T>() where T : BaseModel, new();

        Task<T> GetWithChildrenByIdAsync<T>(Guid id) where T : BaseModel, new();

        Task<int> CountAsync<T>(Expression<Func<T, bool>> filter) where T : BaseModel, new();

        Task<int> CountAllAsync<T>() where T : BaseModel, new();

        Task PerformMaintenance();
    }
}

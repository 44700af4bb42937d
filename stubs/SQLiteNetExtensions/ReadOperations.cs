// Stands in for SQLiteNetExtensionsAsync.Extensions.ReadOperations (SQLiteNetExtensionsAsync): reading an object
// with its relationships through sqlite-net.
using System.Threading;
using System.Threading.Tasks;
using SQLite;

namespace SQLiteNetExtensionsAsync.Extensions
{
    public static class ReadOperations
    {
        /// <summary>
        /// Reads the row with the given primary key (sqlite-net's parameterised Get; throws when there is none) and
        /// fills its relationship properties. The app's models declare no relationship properties ([ForeignKey]
        /// columns are plain values), so the row read is the whole object, with or without <paramref name="recursive"/>.
        /// </summary>
        public static Task<T> GetWithChildrenAsync<T>(this SQLiteAsyncConnection conn, object primaryKey, bool recursive = false, CancellationToken cancellationToken = default) where T : new()
        {
            cancellationToken.ThrowIfCancellationRequested();
            return conn.GetAsync<T>(primaryKey);
        }
    }
}

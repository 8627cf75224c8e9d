/*
 * Entity Framework Core context holding the StudyUpload table, falling back to a local SQLite file
 * when no provider was supplied.
 */
using DPNCheck.Repository.Models;
using Microsoft.EntityFrameworkCore;

namespace DPNCheck.Repository
{
    public class DataContext : DbContext
    {
        public DataContext() { }
        public DataContext(DbContextOptions<DataContext> options) : base(options)
        {

        }

        protected override void OnConfiguring(DbContextOptionsBuilder optionsBuilder)
        {
            if (!optionsBuilder.IsConfigured) {
                // The relative path resolves against the process working directory.
                optionsBuilder.UseSqlite("Data Source=./dpncheck.db");
            }
        }

        public DbSet<StudyUpload> StudyUploads { get; set; }
    }
}

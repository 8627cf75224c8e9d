/*
 * Contract for a profile identified by an integer Id and a Name.
 */
namespace Renrerio.ClassLibrary.SLDataStore.Interfaces
{
    public interface IProfile
    {
        #region Public

        int Id { get; set; }

        string Name { get; set; }

        #endregion Public
    }
}

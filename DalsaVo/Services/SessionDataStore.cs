using DalsaVo.Models;
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace DalsaVo.Services
{
    /// <summary>
    /// Keeps the signed-in profile in Preferences, one key per Profile property ("UserId",
    /// "UserFullname", ...). An unset key reads as "", so a signed-out user has an empty UserId.
    /// </summary>
    public static class SessionDataStore
    {
        public static Task<Profile> GetProfileAsync()
        {
            var profile = new Profile();
            foreach (var property in typeof(Profile).GetProperties())
            {
                property.SetValue(profile, Preferences.Get(property.Name, ""));
            }
            return Task.FromResult(profile);
        }

        public static Task SetProfileAsync(Profile profile)
        {
            foreach (var property in typeof(Profile).GetProperties())
            {
                Preferences.Set(property.Name, (string)property.GetValue(profile) ?? "");
            }
            return Task.CompletedTask;
        }

        public static Task UnsetProfileAsync()
        {
            foreach (var property in typeof(Profile).GetProperties())
            {
                Preferences.Remove(property.Name);
            }
            return Task.CompletedTask;
        }
    }
}

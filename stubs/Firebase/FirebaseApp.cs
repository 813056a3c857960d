// Stand-in for Firebase.FirebaseApp and DependencyStatus: start-up always finds its dependencies.
using System.Threading.Tasks;

namespace Firebase
{
    public enum DependencyStatus { Available, UnavailableDisabled, UnavailableInvalid, UnavilableMissing, UnavailablePermission, UnavailableUpdaterequired, UnavailableUpdating, UnavailableOther }

    public sealed class FirebaseApp
    {
        static FirebaseApp _default;
        public string Name { get; } = "[DEFAULT]";
        FirebaseApp() { }

        public static FirebaseApp DefaultInstance => _default ??= new FirebaseApp();

        /// <summary>Already completed: nothing to fix here.</summary>
        public static Task<DependencyStatus> CheckAndFixDependenciesAsync() => Task.FromResult(DependencyStatus.Available);
        public static DependencyStatus CheckDependencies() => DependencyStatus.Available;
    }
}

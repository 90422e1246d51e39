// Stand-in for Plugin.Permissions: the device's permission state. Every permission is granted until a
// caller denies it, as a person would in the system's dialog.
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Plugin.Permissions.Abstractions;

namespace Plugin.Permissions.Abstractions
{
    public enum Permission
    {
        Unknown,
        Calendar,
        Camera
    }

    public enum PermissionStatus
    {
        Denied,
        Disabled,
        Granted,
        Restricted,
        Unknown
    }
}

namespace Plugin.Permissions
{
    public class CrossPermissions
    {
        public static CrossPermissions Current { get; } = new CrossPermissions();

        /// <summary>Answers the system dialog gives; a permission not listed is granted.</summary>
        public Dictionary<Permission, PermissionStatus> Respostas { get; } = new Dictionary<Permission, PermissionStatus>();

        /// <summary>What the platform says about showing a rationale before asking again.</summary>
        public bool MostrarJustificativa { get; set; }

        public int ConfiguracoesAbertas { get; private set; }

        private PermissionStatus Estado(Permission permission) =>
            Respostas.TryGetValue(permission, out var estado) ? estado : PermissionStatus.Granted;

        public Task<PermissionStatus> CheckPermissionStatusAsync(Permission permission) => Task.FromResult(Estado(permission));

        public Task<Dictionary<Permission, PermissionStatus>> RequestPermissionsAsync(params Permission[] permissions) =>
            Task.FromResult(permissions.Distinct().ToDictionary(x => x, Estado));

        public Task<bool> ShouldShowRequestPermissionRationaleAsync(Permission permission) =>
            Task.FromResult(MostrarJustificativa && Estado(permission) != PermissionStatus.Granted);

        public bool OpenAppSettings()
        {
            ConfiguracoesAbertas++;
            return true;
        }
    }
}

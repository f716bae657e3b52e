/*
 * Hosts the MAUI app as the launcher activity and turns Android's callback-based permission and
 * activity-result APIs into awaitable tasks. Each request takes a code from the shared
 * RequestCodeService, stores a TaskCompletionSource under that code in a concurrent map, and then
 * starts the Android call. The matching override later finds the code, removes it and completes
 * the task. Codes missing from the maps are ignored. Current holds the instance that last ran
 * OnCreate.
 */
using System.Collections.Concurrent;
using AndroidX.Core.App;
using AndroidX.Core.Content;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Microsoft.Maui;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Devices;
using Velteto.CmcSwift.Presentation.Services;

namespace Velteto.CmcSwift.MauiSystem.Platforms.Android;

/// <summary>
/// The listed configuration changes are handled without recreating the activity, so rotation or
/// resizing keeps the MAUI page state.
/// </summary>
[Activity(Theme = "@style/Maui.SplashTheme",
          MainLauncher = true,
          ConfigurationChanges = ConfigChanges.ScreenSize 
                               | ConfigChanges.Orientation 
                               | ConfigChanges.ScreenLayout 
                               | ConfigChanges.SmallestScreenSize 
                               | ConfigChanges.Keyboard 
                               | ConfigChanges.KeyboardHidden 
                               | ConfigChanges.FontScale,
          LaunchMode = LaunchMode.SingleInstance,
          ResizeableActivity = true,
          AlwaysRetainTaskState = true, Name = "at.Velteto.CmcSwift.MainActivity"
 )]
[Layout(DefaultWidth = "500dp", MinWidth = "200dp", DefaultHeight = "700dp", MinHeight = "250dp", Gravity = "top|end")]

public class MainActivity : MauiAppCompatActivity, IMainActivity
{
    protected override void OnCreate(Bundle? savedInstanceState)
    {
        // Set before base.OnCreate so that anything it triggers can already reach this activity.
        Current = this;

        // Switches from the splash theme named in the attribute to the main theme before the base
        // creates the window.
        SetTheme(Resource.Style.Maui_MainTheme_NoActionBar);

        base.OnCreate(savedInstanceState);

        // Phones are locked to portrait; tablets and other idioms keep free rotation.
        if (DeviceInfo.Idiom == DeviceIdiom.Phone)
        {
            RequestedOrientation = ScreenOrientation.Portrait;
        }
    }

    public override void OnRequestPermissionsResult(Int32 requestCode,
                                                    String[] permissions,
                                                    [GeneratedEnum] Permission[] grantResults)
    {
        base.OnRequestPermissionsResult(requestCode, permissions, grantResults);

        // Forwards the result to MAUI Essentials so that its own permission requests also
        // complete.
        Platform.OnRequestPermissionsResult(requestCode, permissions, grantResults);

        // Only codes issued by RequestPermissions are handled here.
        if (pendingPermissions.TryGetValue(requestCode, out var taskSource))
        {

            if (!pendingPermissions.TryRemove(requestCode, out _))
            {
                throw new InvalidOperationException("Race-condition: pendingPermissions.TryRemove");
            }

            // If no result then the permission request was cancelled
            if (permissions.Any() == false)
            {
                taskSource.SetCanceled();
            }
            else
            {
                // Pairs each permission with the grant at the same index, e.g. [A,B] with
                // [Granted,Denied] gives (A,Granted),(B,Denied).
                taskSource.SetResult(new([.. permissions.Select((p, i) => (p, grantResults[i]))]));
            }
        }
    }

    protected override void OnActivityResult(Int32 requestCode, [GeneratedEnum] Result resultCode, Intent? data)
    {
        base.OnActivityResult(requestCode, resultCode, data);

        // Result and data pass through unchanged; a Canceled result still completes the task
        // normally instead of cancelling it.
        if (pendingActivities.TryGetValue(requestCode, out var taskSource))
        {
            if (!pendingActivities.TryRemove(requestCode, out _))
            {
                throw new InvalidOperationException("Race-condition: pendingActivities.TryRemove");
            }

            taskSource.SetResult(new(resultCode, data));
        }
    }

    public async Task<PermissionsResultInfo> RequestPermissions(
        String[] permissions, Func<IReadOnlyList<String>, Task<Boolean>>? showRequestPermissionRationale = null)
    {
        // Checks the current status first, so no dialog appears when everything is already
        // granted; an empty array also returns here, because All is true on an empty list.
        var result = new PermissionsResultInfo([.. permissions
                                                 .Select(x => (x, ContextCompat.CheckSelfPermission(this, x)))]);

        if (result.Results.All(x => x.Result == Permission.Granted))
        {
            return result;
        }

        if (showRequestPermissionRationale != null)
        {
            // Only permissions Android flags for an explanation reach the callback, and a false
            // answer returns the pre-check statuses without requesting.
            var deniedPermissions = permissions
                                   .Where(x => ActivityCompat.ShouldShowRequestPermissionRationale(this, x))
                                   .ToArray();

            if (deniedPermissions.Any() && await showRequestPermissionRationale(deniedPermissions) == false)
            {
                return result;
            }
        }

        var taskSource = new TaskCompletionSource<PermissionsResultInfo>();
        // The entry is stored before the request starts, so a fast callback still finds it.
        var requestCode = requestCodeService.NextRequestCode();
        if (!pendingPermissions.TryAdd(requestCode, taskSource))
        {
            throw new InvalidOperationException("Race-condition: pendingPermissions.TryAdd");
        }

        ActivityCompat.RequestPermissions(this, permissions, requestCode);

        return await taskSource.Task!;
    }

    public Task<ActivityResultInfo> StartActivityForResult(Intent intent)
    {
        var taskSource = new TaskCompletionSource<ActivityResultInfo>();
        var requestCode = requestCodeService.NextRequestCode();
        if (!pendingActivities.TryAdd(requestCode, taskSource))
        {
            throw new InvalidOperationException("Race-condition: pendingActivities.TryAdd");
        }

        StartActivityForResult(intent, requestCode);

        return taskSource.Task!;
    }

    private readonly ConcurrentDictionary<Int32, TaskCompletionSource<ActivityResultInfo>> pendingActivities = new();

    private readonly ConcurrentDictionary<Int32, TaskCompletionSource<PermissionsResultInfo>> pendingPermissions = new();

    /// <summary>
    /// Static, so codes keep advancing across activity instances; both maps draw from one range.
    /// </summary>
    private static readonly RequestCodeService requestCodeService = new(minCode: 21000, maxCode: 21999);

    public static MainActivity? Current { get; private set; } = null;
}

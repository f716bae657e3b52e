/*
 * Launcher activity that builds the Autofac container from three modules, routes Xamarin.Forms
 * dependency lookups to it, and loads the resolved App. It turns Android's callback-based activity
 * results and permission requests into awaitable tasks. Each request takes a code from the static
 * RequestCodeService and stores a TaskCompletionSource under that code. The matching override then
 * removes the entry and completes it. The activity also locks small screens to portrait, and
 * clamps the font scale on creation and on every configuration change.
 */
namespace Velteto.CmcSwift.Droid;

using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using AndroidX.Core.App;
using AndroidX.Core.Content;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Autofac;
using Presentation;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Application = Xamarin.Forms.Application;

/// <summary>
/// The listed configuration changes are delivered to OnConfigurationChanged instead of recreating
/// the activity. Because FontScale is among them, a user font change reaches AdjustFontScale.
/// </summary>
[Activity(
    Icon = "@mipmap/icon",
    Theme = "@style/MainTheme",
    MainLauncher = true,
    AlwaysRetainTaskState = true,
    LaunchMode = LaunchMode.SingleInstance,
    ResizeableActivity = true,
    ConfigurationChanges = ConfigChanges.Keyboard | ConfigChanges.KeyboardHidden | ConfigChanges.Orientation | ConfigChanges.ScreenLayout | ConfigChanges.ScreenSize | ConfigChanges.SmallestScreenSize | ConfigChanges.FontScale)]
[Layout(
    DefaultHeight = "700dp",
    DefaultWidth = "500dp",
    Gravity = "top|end",
    MinHeight = "250dp",
    MinWidth = "200dp")]
public class MainActivity : FormsAppCompatActivity
{
    // Need to persist this shared here across configuration changes.
    private static readonly RequestCodeService requestCodeService = new (21000, 21999);
    /// <summary>
    /// Keyed by request code. StartActivityForResultAsync adds an entry before starting the
    /// activity, and OnActivityResult removes and completes it.
    /// </summary>
    private readonly ConcurrentDictionary<int, TaskCompletionSource<ActivityResultInfo>> pendingActivities = new ();
    /// <summary>
    /// Same lifecycle as pendingActivities, but filled by RequestPermissions and drained by
    /// OnRequestPermissionsResult.
    /// </summary>
    private readonly ConcurrentDictionary<int, TaskCompletionSource<PermissionsResultInfo>> pendingPermissions = new ();
    /// <summary>
    /// Stays null until OnCreate resolves the App, which is why OnPause uses a null-conditional
    /// call.
    /// </summary>
    private App application;

    /// <summary>
    /// Gets startup activity to avoid problem with app restarts.
    /// </summary>
    public static MainActivity Current { get; private set; } = null;

    /// <inheritdoc />
    protected override void OnCreate(Bundle savedInstanceState)
    {
        // Assigned first, so everything reached during the initialization below already sees this
        // instance.
        Current = this;

        TabLayoutResource = Resource.Layout.Tabbar;
        ToolbarResource = Resource.Layout.Toolbar;

        base.OnCreate(savedInstanceState);

        // Essentials and Forms must be initialized before the App is resolved and LoadApplication
        // runs.
        Xamarin.Essentials.Platform.Init(this, savedInstanceState);
        Forms.Init(this, savedInstanceState);

        var builder = new ContainerBuilder();
        builder.RegisterModule(new Applications.ApplicationsModule());
        builder.RegisterModule(new Velteto.CmcSwift.Presentation.PresentationModule());
        builder.RegisterModule(new AndroidModule());
        var container = builder.Build();

        // Returning null for unregistered types lets Forms fall back to its default creation.
        Xamarin.Forms.Internals.DependencyResolver.ResolveUsing(
            type =>
        {
            if (container.IsRegistered(type))
            {
                return container.Resolve(type);
            }

            return null;
        });

        // Resolving App through the container supplies its constructor dependencies from the three
        // modules.
        this.application = container.Resolve<Velteto.CmcSwift.Presentation.App>();
        this.application.InitializeLogging(Log.Default, new AndroidTraceListener(), Velteto.NTsil.OMBlue.Logging.Log.Default);
        LoadApplication(this.application);

        // Portrait screen only for small screens
        this.PortraitModeOnlyOnPhone();

        // Double font size does make UI look more crappy.
        // By resetting app font scale we make sure our UI looks consistent.
        this.AdjustFontScale();
    }

    protected override void OnPause()
    {
        base.OnPause();
        this.application?.OnPause();
    }

    /// <summary>
    /// Portrait mode (i.e. vertical orientation) will only be used on small screens/devices.
    /// This typically includes phones.
    /// </summary>
    /// <remarks>Autorotation should <em>not</em> be enabled.</remarks>
    private void PortraitModeOnlyOnPhone()
    {
        // DisplayMetrics wraps a Java object, so the using statement disposes it.
        using var displayMetrics = new DisplayMetrics();
        this.WindowManager.DefaultDisplay.GetMetrics(displayMetrics);

        // Example: a 1080x2340 px screen at 400 dpi gives 2.7 by 5.85 inches. The diagonal is
        // about 6.44, which is below 6.5, so the screen is locked to portrait. At 1600x2560 px and
        // 300 dpi the diagonal is about 10.06, and the orientation is left unchanged.
        var yInches = displayMetrics.HeightPixels / displayMetrics.Ydpi;
        var xInches = displayMetrics.WidthPixels / displayMetrics.Xdpi;

        var diagonalInches = Math.Sqrt((xInches * xInches) + (yInches * yInches));
        if (diagonalInches < 6.5)
        {
            // Small screen... use portrait only
            this.RequestedOrientation = ScreenOrientation.Portrait;
        }
    }

    /// <summary>
    /// The activity is not recreated on these changes, so the font clamp must be reapplied here.
    /// </summary>
    public override void OnConfigurationChanged(Android.Content.Res.Configuration newConfig)
    {
        base.OnConfigurationChanged(newConfig);
        this.AdjustFontScale();
    }

    public override void OnRequestPermissionsResult(
        int requestCode,
        string[] permissions,
        [GeneratedEnum] Permission[] grantResults)
    {
        base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
        // Forwarded so that Xamarin.Essentials permission requests also complete.
        Xamarin.Essentials.Platform.OnRequestPermissionsResult(requestCode, permissions, grantResults);

        // Only codes registered by RequestPermissions are handled, and other codes are ignored.
        if (this.pendingPermissions.TryGetValue(requestCode, out var pendingTask))
        {
            if (!this.pendingPermissions.TryRemove(requestCode, out _))
            {
                throw new InvalidOperationException("Race-condition: pendingPermissions.TryRemove");
            }

            // Android reports an interrupted request with empty arrays. Cancelling the task makes
            // the awaiting caller throw TaskCanceledException.
            if (!permissions.Any())
            {
                pendingTask.SetCanceled();
                return;
            }

            // Each permission is paired with the grant result at the same index.
            pendingTask.SetResult(new PermissionsResultInfo(permissions.Select((p, i) => (p, grantResults[i])).ToArray()));
        }
    }

    protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
    {
        base.OnActivityResult(requestCode, resultCode, data);

        // The result code is passed through unchanged, so a cancelled activity still completes the
        // task normally, with Result.Canceled.
        if (this.pendingActivities.TryGetValue(requestCode, out var pendingTask))
        {
            if (!this.pendingActivities.TryRemove(requestCode, out _))
            {
                throw new InvalidOperationException("Race-condition: pendingActivities.TryRemove");
            }

            pendingTask.SetResult(new ActivityResultInfo(resultCode, data));
        }
    }

    /// <summary>
    /// Requests permissions to be granted to this application.
    /// </summary>
    /// <param name="permissions">The permissions to request.</param>
    /// <param name="showRequestPermissionRationale">
    /// A function containing rationale why these permissions are requested. Returning true will
    /// request permissions again, while false will abort the operation.
    /// </param>
    public async Task<PermissionsResultInfo> RequestPermissions(
        string[] permissions,
        Func<IReadOnlyList<string>, Task<bool>> showRequestPermissionRationale = null)
    {
        // Checks the current grant state before any prompt is shown.
        var result = new PermissionsResultInfo(
            permissions.Select(x =>
            (x, ContextCompat.CheckSelfPermission(this, x))).ToArray());

        // When everything is already granted, the method returns without prompting. An empty
        // permissions array also ends here, because All is true for an empty sequence.
        if (result.Results.All(x => x.Item2 == Permission.Granted))
        {
            return result;
        }

        if (showRequestPermissionRationale is not null)
        {
            var pendingPermission = permissions.Where(x =>
            ActivityCompat.ShouldShowRequestPermissionRationale(this, x))
                .ToArray();

            // The rationale is shown only for permissions Android flags for it. If the callback
            // returns false, the method returns the current, partly denied check result without
            // asking Android.
            if (pendingPermission.Any() && !await showRequestPermissionRationale(pendingPermission))
            {
                return result;
            }
        }

        var taskCompletionSource = new TaskCompletionSource<PermissionsResultInfo>();
        // Codes come from the static 21000–21999 range. The first call returns 21001, and the call
        // after 21999 wraps back to 21000. TryAdd throws if that code is still pending.
        var nextRequestCode = requestCodeService.NextRequestCode();
        if (!this.pendingPermissions.TryAdd(nextRequestCode, taskCompletionSource))
        {
            throw new InvalidOperationException("Race-condition: pendingPermissions.TryAdd");
        }

        ActivityCompat.RequestPermissions(
            this,
            permissions,
            nextRequestCode);
        // Suspends until OnRequestPermissionsResult completes or cancels this source.
        return await taskCompletionSource.Task;
    }

    /// <summary>
    /// Starts an activity for result.
    /// </summary>
    /// <param name="intent">The intent to start.</param>
    /// <returns>A task with the result of starting the activity.</returns>
    public Task<ActivityResultInfo> StartActivityForResultAsync(Intent intent)
    {
        var taskCompletionSource = new TaskCompletionSource<ActivityResultInfo>();
        var nextRequestCode = requestCodeService.NextRequestCode();
        if (!this.pendingActivities.TryAdd(nextRequestCode, taskCompletionSource))
        {
            throw new InvalidOperationException("Race-condition: pendingActivities.TryAdd");
        }

        // The returned task completes only when OnActivityResult receives this request code.
        this.StartActivityForResult(intent, nextRequestCode);
        return taskCompletionSource.Task;
    }

    /// <summary>
    /// Forces the app font size to 100% with small limitations on minimum and maximum allowed font size.
    /// </summary>
    public void AdjustFontScale()
    {
        var newConfig = this.Resources.Configuration;
        // Clamps the scale to between 0.9 and 1.3: 2.0 becomes 1.3, 0.85 becomes 0.9, and 1.15 is
        // kept.
        newConfig.FontScale = Math.Max(0.9f, Math.Min(1.3f, newConfig.FontScale));

        this.ApplicationContext.Resources.Configuration.UpdateFrom(newConfig);
        this.BaseContext.Resources.Configuration.UpdateFrom(newConfig);
        // Sp units use ScaledDensity, so it is recomputed from the clamped scale. For example, 1.3
        // × density 2.75 gives 3.575.
        this.BaseContext.Resources.DisplayMetrics.ScaledDensity = newConfig.FontScale * (float)DeviceDisplay.MainDisplayInfo.Density;
    }
}

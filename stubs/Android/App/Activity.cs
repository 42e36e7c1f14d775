// Stand-in for Mono.Android's Android.App: the application, activities with Android's lifecycle, fragments and
// their transactions, the action bar's tabs, dialogs, alert dialogs and the [Activity] attributes.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;

namespace Android.App
{
	public enum Result { Canceled = 0, Ok = -1, FirstUser = 1 }

	public enum ActionBarNavigationMode { Standard = 0, List = 1, Tabs = 2 }

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class ActivityAttribute : Attribute
	{
		public string Label { get; set; }
		public string Icon { get; set; }
		public string Theme { get; set; }
		public bool MainLauncher { get; set; }
		public ScreenOrientation ScreenOrientation { get; set; } = ScreenOrientation.Unspecified;
	}

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class IntentFilterAttribute : Attribute
	{
		public IntentFilterAttribute(string[] actions) { Actions = actions; }
		public string[] Actions { get; }
		public string[] Categories { get; set; }
	}

	public class Application : ContextWrapper
	{
		public static Context Context { get; internal set; }
		public virtual void OnCreate() { }
	}

	public class Activity : ContextThemeWrapper
	{
		internal Activity caller;
		internal Fragment callerFragment;
		internal int requestCode = -1;
		internal ScreenOrientation requested = ScreenOrientation.Unspecified;
		internal bool landscape, recreating, resumed;
		internal Result resultCode = Result.Canceled;
		internal Intent resultData;

		public Activity()
		{
			Window = new Window(this, this, null);
			FragmentManager = new FragmentManager(this);
			ActionBar = new ActionBar(this);
		}

		public Intent Intent { get; set; }
		public Window Window { get; }
		public FragmentManager FragmentManager { get; }
		public ActionBar ActionBar { get; }
		public LayoutInflater LayoutInflater => new LayoutInflater(this, FragmentManager);
		public bool IsFinishing { get; private set; }
		public ComponentName ComponentName => new ComponentName(this, GetType());
		public View CurrentFocus => Window.CurrentFocus;
		public IWindowManager WindowManager => new WindowManagerImpl(landscape);

		/// <summary>Setting another orientation turns the screen: Android recreates the activity.</summary>
		public ScreenOrientation RequestedOrientation
		{
			get => requested;
			set
			{
				requested = value;
				Phone.OrientationRequested(this);
			}
		}

		protected virtual void OnCreate(Bundle savedInstanceState) { }
		protected virtual void OnStart() { }
		protected virtual void OnResume() { }
		protected virtual void OnPause() { }
		protected virtual void OnStop() { }
		protected virtual void OnDestroy() { }
		protected virtual void OnSaveInstanceState(Bundle outState) { }
		protected virtual void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data) { }
		public virtual void OnBackPressed() => Finish();
		public virtual bool OnOptionsItemSelected(IMenuItem item) => false;
		public virtual bool OnTouchEvent(MotionEvent e) => false;

		public void SetContentView(int layoutResID) => Window.SetContentView(LayoutInflater.Inflate(layoutResID, Window.Decor, false));
		public void SetContentView(View view) => Window.SetContentView(view);
		public View FindViewById(int id) => Window.FindViewById(id);
		public T FindViewById<T>(int id) where T : View => (T)FindViewById(id);
		/// <summary>
		/// Returns true for any feature and at any point in this stub; Android throws if a feature
		/// is requested after the content view has been set.
		/// </summary>
		public bool RequestWindowFeature(WindowFeatures featureId) => true;

		public void RunOnUiThread(Action action)
		{
			if (Looper.MainLooper.IsCurrentThread) action();
			else Looper.MainLooper.Post(action);
		}

		public override void StartActivity(Intent intent) => Phone.StartActivity(this, null, intent, -1);
		public void StartActivityForResult(Intent intent, int requestCode) => Phone.StartActivity(this, null, intent, requestCode);

		public void SetResult(Result resultCode) => SetResult(resultCode, null);
		public void SetResult(Result resultCode, Intent data)
		{
			this.resultCode = resultCode;
			resultData = data;
		}

		public virtual void Finish()
		{
			IsFinishing = true;
			Phone.Finish(this);
		}

		internal void PerformCreate(Bundle saved)
		{
			OnCreate(saved);
			OnStart();
		}

		internal void PerformResume()
		{
			if (resumed || IsFinishing) return;
			resumed = true;
			OnResume();
			FragmentManager.Dispatch(f => f.OnResume());
		}

		internal void PerformPause()
		{
			if (!resumed) return;
			resumed = false;
			FragmentManager.Dispatch(f => f.OnPause());
			OnPause();
		}

		internal void PerformDestroy()
		{
			// This stub saves state on every destroy, including a finish; Android skips
			// OnSaveInstanceState when the activity is finishing for good.
			OnSaveInstanceState(new Bundle());
			OnStop();
			// Fragments get only OnDestroyView and OnDestroy here; Android also gives each one
			// OnStop and OnDetach when its activity is destroyed.
			FragmentManager.Dispatch(f => { f.OnDestroyView(); f.OnDestroy(); });
			OnDestroy();
		}

		internal void DeliverResult(int requestCode, Result resultCode, Intent data) => OnActivityResult(requestCode, resultCode, data);
	}

	public class Fragment : Java.Lang.Object
	{
		FragmentManager child;
		public Fragment() { }

		public Activity Activity { get; internal set; }
		public FragmentManager FragmentManager { get; internal set; }
		public FragmentManager ChildFragmentManager => child ??= new FragmentManager(Activity);
		public View View { get; internal set; }
		public int Id { get; internal set; }
		public bool IsAdded => Activity != null;
		public Android.Content.Res.Resources Resources => Activity.Resources;
		public Bundle Arguments { get; set; }

		public virtual void OnAttach(Activity activity) { }
		public virtual void OnCreate(Bundle savedInstanceState) { }
		public virtual View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) => null;
		public virtual void OnActivityCreated(Bundle savedInstanceState) { }
		public virtual void OnStart() { }
		public virtual void OnResume() { }
		public virtual void OnPause() { }
		public virtual void OnStop() { }
		public virtual void OnDestroyView() { }
		public virtual void OnDestroy() { }
		public virtual void OnDetach() { }
		public virtual void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data) { }

		public void StartActivity(Intent intent) => Phone.StartActivity(Activity, null, intent, -1);
		public void StartActivityForResult(Intent intent, int requestCode) => Phone.StartActivity(Activity, this, intent, requestCode);

		internal void Dispatch(Action<Fragment> action) => child?.Dispatch(action);
	}

	public class FragmentManager : Java.Lang.Object
	{
		readonly Activity activity;
		readonly List<(Fragment fragment, ViewGroup container)> added = new List<(Fragment, ViewGroup)>();

		internal FragmentManager(Activity activity) { this.activity = activity; }

		public FragmentTransaction BeginTransaction() => new FragmentTransaction(this);

		public Fragment FindFragmentById(int id) => added.Select(a => a.fragment).LastOrDefault(f => f.Id == id);
		public T FindFragmentById<T>(int id) where T : Fragment => FindFragmentById(id) as T;

		/// <summary>
		/// Runs nothing and returns false in this stub, so committed work still waits for the main
		/// looper; Android runs pending transactions at once.
		/// </summary>
		public bool ExecutePendingTransactions() => false;

		internal void Dispatch(Action<Fragment> action)
		{
			foreach (var (fragment, _) in added.ToList())
			{
				action(fragment);
				fragment.Dispatch(action);
			}
		}

		/// <summary>A fragment named by a layout's &lt;fragment&gt;: created with the layout, its view takes the tag's place.</summary>
		internal View AddFromLayout(Fragment fragment, int id, ViewGroup parent, LayoutInflater inflater)
		{
			fragment.Id = id;
			Attach(fragment);
			added.Add((fragment, null));
			fragment.OnCreate(null);
			var view = fragment.OnCreateView(new LayoutInflater(activity, fragment.ChildFragmentManager), parent, null) ?? new FrameLayout(activity);
			fragment.View = view;
			fragment.OnActivityCreated(null);
			fragment.OnStart();
			if (activity.resumed) fragment.OnResume();
			return view;
		}

		void Attach(Fragment fragment)
		{
			fragment.Activity = activity;
			fragment.FragmentManager = this;
			fragment.OnAttach(activity);
		}

		internal void Add(int containerId, Fragment fragment)
		{
			var container = activity.FindViewById(containerId) as ViewGroup ?? throw new ArgumentException("No view found for id 0x" + containerId.ToString("x") + " for fragment " + fragment);
			fragment.Id = containerId;
			Attach(fragment);
			added.Add((fragment, container));
			fragment.OnCreate(null);
			var view = fragment.OnCreateView(new LayoutInflater(activity, fragment.ChildFragmentManager), container, null);
			fragment.View = view;
			if (view != null)
			{
				view.Parent?.RemoveView(view);
				container.AddView(view);
			}
			fragment.OnActivityCreated(null);
			fragment.OnStart();
			if (activity.resumed) fragment.OnResume();
		}

		internal void Remove(Fragment fragment)
		{
			var index = added.FindIndex(a => a.fragment == fragment);
			if (index < 0) return;
			var container = added[index].container;
			added.RemoveAt(index);
			if (activity.resumed) fragment.OnPause();
			fragment.OnStop();
			fragment.Dispatch(f => { f.OnDestroyView(); f.OnDestroy(); });
			fragment.OnDestroyView();
			if (fragment.View != null) (container ?? fragment.View.Parent)?.RemoveView(fragment.View);
			fragment.OnDestroy();
			fragment.OnDetach();
			fragment.Activity = null;
		}

		internal void Replace(int containerId, Fragment fragment)
		{
			foreach (var (f, _) in added.Where(a => a.fragment.Id == containerId && a.container != null).ToList()) Remove(f);
			Add(containerId, fragment);
		}
	}

	public class FragmentTransaction : Java.Lang.Object
	{
		readonly FragmentManager manager;
		readonly List<Action> ops = new List<Action>();
		internal FragmentTransaction(FragmentManager manager) { this.manager = manager; }

		public bool IsEmpty => ops.Count == 0;
		public FragmentTransaction Replace(int containerViewId, Fragment fragment) { ops.Add(() => manager.Replace(containerViewId, fragment)); return this; }
		public FragmentTransaction Add(int containerViewId, Fragment fragment) { ops.Add(() => manager.Add(containerViewId, fragment)); return this; }
		public FragmentTransaction Remove(Fragment fragment) { ops.Add(() => manager.Remove(fragment)); return this; }
		public FragmentTransaction DisallowAddToBackStack() => this;

		/// <summary>Like Android, the transaction runs later on the main thread.</summary>
		public int Commit()
		{
			// Returns 0 and never throws once state has been saved; Android returns a negative
			// number for a transaction not put on the back stack, and its Commit throws after
			// state is saved.
			var work = ops.ToList();
			Looper.MainLooper.Post(() => work.ForEach(op => op()));
			return 0;
		}
		public int CommitAllowingStateLoss() => Commit();
	}

	public class ActionBar : Java.Lang.Object
	{
		public class TabEventArgs : EventArgs
		{
			public TabEventArgs(FragmentTransaction ft) { FragmentTransaction = ft; }
			public FragmentTransaction FragmentTransaction { get; }
		}

		public class Tab : Java.Lang.Object
		{
			public int Icon { get; private set; }
			public string Text { get; private set; }
			public Tab SetIcon(int resId) { Icon = resId; return this; }
			public Tab SetText(string text) { Text = text; return this; }
			public event EventHandler<TabEventArgs> TabSelected;
			public event EventHandler<TabEventArgs> TabUnselected;
			public event EventHandler<TabEventArgs> TabReselected;
			internal void Selected(FragmentTransaction ft) => TabSelected?.Invoke(this, new TabEventArgs(ft));
			internal void Unselected(FragmentTransaction ft) => TabUnselected?.Invoke(this, new TabEventArgs(ft));
			internal void Reselected(FragmentTransaction ft) => TabReselected?.Invoke(this, new TabEventArgs(ft));
		}

		readonly Activity activity;
		internal readonly List<Tab> tabs = new List<Tab>();
		internal ActionBar(Activity activity) { this.activity = activity; }

		public ActionBarNavigationMode NavigationMode { get; set; }
		public bool IsShowing { get; private set; } = true;
		public int TabCount => tabs.Count;
		public Tab SelectedTab { get; private set; }

		/// <summary>
		/// These display settings and drawables are ignored in this stub; on Android they change
		/// how the bar looks.
		/// </summary>
		public void SetDisplayShowTitleEnabled(bool showTitle) { }
		public void SetDisplayShowHomeEnabled(bool showHome) { }
		public void SetDisplayHomeAsUpEnabled(bool showHomeAsUp) { }
		public void SetHomeButtonEnabled(bool enabled) { }
		public void SetIcon(int resId) { }
		public void SetBackgroundDrawable(Android.Graphics.Drawables.Drawable d) { }
		public void SetStackedBackgroundDrawable(Android.Graphics.Drawables.Drawable d) { }
		public void Hide() => IsShowing = false;
		public void Show() => IsShowing = true;

		public Tab NewTab() => new Tab();
		public void AddTab(Tab tab) => AddTab(tab, tabs.Count == 0);
		public void AddTab(Tab tab, bool setSelected)
		{
			tabs.Add(tab);
			if (setSelected) SelectTab(tab);
		}

		public void RemoveAllTabs()
		{
			tabs.Clear();
			SelectedTab = null;
		}

		/// <summary>As Android: the old tab's unselect and the new tab's select share one transaction, committed after them.</summary>
		public void SelectTab(Tab tab)
		{
			var ft = activity.FragmentManager.BeginTransaction().DisallowAddToBackStack();
			if (SelectedTab == tab) tab?.Reselected(ft);
			else
			{
				SelectedTab?.Unselected(ft);
				SelectedTab = tab;
				tab?.Selected(ft);
			}
			if (!ft.IsEmpty) ft.Commit();
		}
	}

	public class Dialog : Java.Lang.Object, IDialogInterface
	{
		internal bool fullscreen, cancelable = true;

		public Dialog(Context context) : this(context, 0) { }
		public Dialog(Context context, int themeResId)
		{
			Context = context;
			// Any theme other than this one is ignored in this stub; Android applies the theme
			// resource to the dialog.
			fullscreen = themeResId == Android.Resource.Style.ThemeLightNoTitleBarFullscreen;
			Window = new Window(context, context as Activity, this);
		}

		public Context Context { get; }
		public Window Window { get; }
		public bool IsShowing { get; private set; }
		internal string Title { get; set; }

		public void SetContentView(int layoutResID) => Window.SetContentView(new LayoutInflater(Context, (Context as Activity)?.FragmentManager).Inflate(layoutResID, Window.Decor, false));
		public void SetContentView(View view) => Window.SetContentView(view);
		public View FindViewById(int id) => Window.FindViewById(id);
		public T FindViewById<T>(int id) where T : View => (T)FindViewById(id);
		public void SetCancelable(bool flag) => cancelable = flag;
		public virtual void SetTitle(string title) => Title = title;

		public virtual void Show()
		{
			if (IsShowing) return;
			IsShowing = true;
			Phone.AddWindow(Window);
		}

		/// <summary>Safe from any thread, as on Android.</summary>
		public void Dismiss()
		{
			if (!IsShowing) return;
			IsShowing = false;
			Phone.RemoveWindow(Window);
		}

		public void Cancel() => Dismiss();
	}

	public class AlertDialog : Dialog
	{
		readonly (string text, EventHandler<DialogClickEventArgs> handler)[] buttons = new (string, EventHandler<DialogClickEventArgs>)[3];
		readonly Button[] views = new Button[3];
		string message;
		View custom;
		bool built;

		protected internal AlertDialog(Context context) : base(context) { }

		public override void SetTitle(string title) => Title = title;
		public void SetMessage(string message) => this.message = message;
		public void SetView(View view) => custom = view;

		/// <summary>Positive (-1), negative (-2), neutral (-3).</summary>
		public void SetButton(string text, EventHandler<DialogClickEventArgs> handler) => buttons[0] = (text, handler);
		public void SetButton2(string text, EventHandler<DialogClickEventArgs> handler) => buttons[1] = (text, handler);
		public void SetButton3(string text, EventHandler<DialogClickEventArgs> handler) => buttons[2] = (text, handler);

		/// <summary>
		/// An id outside -1 to -3 throws IndexOutOfRangeException here, where Android returns null;
		/// before the first Show every slot is null, as on Android.
		/// </summary>
		public Button GetButton(int whichButton) => views[-whichButton - 1];

		public override void Show()
		{
			if (!built)
			{
				built = true;
				var ll = new LinearLayout(Context);
				if (Title != null) ll.AddView(new TextView(Context) { Text = Title });
				if (message != null) ll.AddView(new TextView(Context) { Text = message });
				if (custom != null) ll.AddView(custom);
				var row = new LinearLayout(Context) { Orientation = Orientation.Horizontal };
				for (int i = 0; i < 3; i++)
				{
					if (buttons[i].text == null) continue;
					var which = -i - 1;
					var handler = buttons[i].handler;
					views[i] = new Button(Context) { Text = buttons[i].text };
					views[i].defaultClick = () =>
					{
						handler?.Invoke(this, new DialogClickEventArgs(which));
						Dismiss();
					};
					row.AddView(views[i]);
				}
				ll.AddView(row);
				SetContentView(ll);
			}
			base.Show();
		}

		internal string Message => message;

		public class Builder : Java.Lang.Object
		{
			readonly AlertDialog dialog;
			public Builder(Context context) { dialog = new AlertDialog(context); }
			public Builder SetTitle(string title) { dialog.SetTitle(title); return this; }
			public Builder SetMessage(string message) { dialog.SetMessage(message); return this; }
			public Builder SetView(View view) { dialog.SetView(view); return this; }
			public Builder SetCancelable(bool cancelable) { dialog.SetCancelable(cancelable); return this; }
			public Builder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler) { dialog.SetButton(text, handler); return this; }
			public Builder SetNegativeButton(string text, EventHandler<DialogClickEventArgs> handler) { dialog.SetButton2(text, handler); return this; }
			public Builder SetNeutralButton(string text, EventHandler<DialogClickEventArgs> handler) { dialog.SetButton3(text, handler); return this; }
			/// <summary>
			/// Returns the same dialog on every call in this stub, so settings made later on the
			/// builder still reach it; Android builds a new dialog each time.
			/// </summary>
			public AlertDialog Create() => dialog;
			public AlertDialog Show()
			{
				dialog.Show();
				return dialog;
			}
		}
	}
}

namespace Android.Content
{
	public enum DialogButtonType { Positive = -1, Negative = -2, Neutral = -3 }
}

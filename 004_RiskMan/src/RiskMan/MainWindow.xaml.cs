/*
 * Runs the main window of a risk management desktop app, built on WPF with an AvalonDock document
 * area. The constructor sets up NLog logging, the settings folder, a shared Data provider with its
 * History, and restarts DDE. Window_Loaded checks registration, runs the updater, loads plugins
 * and reopens the documents saved at the last close. It also offers terminal setup when none
 * exist. Documents are opened by title through CheckOpenDocument and PublishNewDocument. Connect
 * and Disconnect create and drop a QuikTerminals object, whose events update the IsConn flag on
 * T2QItems and write to ListBox_Logs, while the tray icon and OnClosing decide whether closing
 * hides the window or exits.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using AvalonDock;
using NLog;
using NLog.Targets;
using QuikIntegration.dde;
using RiskMan.Config;
using RiskMan.DataClass;
using RiskMan.Properties;
using RiskMan.Providers.QuikIO;
using RiskMan.Views;
using RiskMan.Views.AboutFrom;
using RiskMan.Views.Dialogs;
using RiskMan.Views.RiskManager;
using RiskMan.Views.Stop;
using RiskMan.Views.Tables;
using Timer = System.Windows.Forms.Timer;
using System.Threading;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using System.Collections.ObjectModel;


namespace RiskMan
{
public partial class MainWindow : Window
    {
    /// <summary>
    /// Assigned in the constructor to the window being built, so other code can reach ListBox_Logs
    /// through it, as Button_TopMost_Click does; only the most recently constructed window is held.
    /// </summary>
    public static MainWindow StaticRiskMan;
    public static int countLisence;
    /// <summary>
    /// Created in Window_Loaded from the ID plus MAC string; Button_Connect_Click reads IsRun and
    /// message from it, so that handler depends on Window_Loaded having run first.
    /// </summary>
    private Register reg;
    /// <summary>
    /// Created in the constructor and passed to both History and QuikTerminals, so all three work
    /// on the same data; the T2QItems count decides whether connect, disconnect and the startup
    /// setup prompt go ahead.
    /// </summary>
    public Data _dataProvider;
    /// <summary>
    /// Null until a connect attempt creates it and set back to null after Disconnect; the null test
    /// in Button_Connect_Click keeps the event handlers from being subscribed twice.
    /// </summary>
    public QuikTerminals Terminals;
    History _history;
    public static Logger Log;
    /// <summary>
    /// Both properties read WorkingTimeClass on every access instead of keeping a copy.
    /// </summary>
    public DateTime startNight { get { return WorkingTimeClass.StartNight; } }
    public DateTime endNight { get { return WorkingTimeClass.EndNight; } }


    /// <summary>
    /// Bound through DataContext = this; Window_Closing saves the Title of every item so the same
    /// documents can be reopened on the next start.
    /// </summary>
    public ObservableCollection<DocumentContent> MyDocuments { get; private set; }
    System.Windows.Forms.NotifyIcon TrayIcon; // область вывода иконки на значке
    ContextMenu TrayMenu;  // контекстное меню

    /// <summary>
    /// Holds the last non-minimized state, which ShowHideMainWindow restores when the window comes
    /// back from the tray.
    /// </summary>
    WindowState fCurrentWindowState; // состояние окна
    bool fCanClose;

    public string path = "";
    /// <summary>
    /// Filled from the XML history in Window_Loaded and rebuilt from MyDocuments when closing.
    /// </summary>
    private List<string> listWindow = new List<string>();
    private readonly DispatcherTimer _dsUpdate = new DispatcherTimer();


    public MainWindow()
    {

        // Set before any step that may throw, so the static reference exists even if the rest of
        // initialization fails into the catch below.
        StaticRiskMan = this;


        try
        {

            InitializeComponent();
            // CreatLog reads Settings.Default.PathSaveSetting to place the log files in that
            // folder.
            CreatLog();
            // When no save folder is stored, the default becomes a RiskMan folder under roaming
            // AppData, for example C:\Users\x\AppData\Roaming\RiskMan, and is saved so later runs
            // reuse it.
            if (string.IsNullOrEmpty(Settings.Default.PathSaveSetting))
            {
                Settings.Default.PathSaveSetting = Environment.GetFolderPath(
                    Environment.SpecialFolder.ApplicationData) +
                                                   "\\RiskMan";
                Settings.Default.Save();
            }


            // The collection is created before DataContext is set, so the bindings find a live
            // collection.
            MyDocuments = new ObservableCollection<DocumentContent>();
            DataContext = this;


            _dataProvider = new Data();
            _dataProvider.Dispatcher = this.Dispatcher;
            // History works over the same provider; it is loaded here and saved only from the exit
            // paths and the Save Settings menu.
            _history = new History(_dataProvider);
            _history.Load();
            
            // Stop followed by Start restarts the DDE side; Button_Refresh_Click uses the same
            // pair with a data clear in between.
            QuikUtil.StopDDE();
            QuikUtil.StartDDE();

            mWindow.Title = "Риск менеджер  v." + Assembly.GetExecutingAssembly().GetName().Version;
            // The inner try means a failure while reading the CanClose setting shows a dialog, but
            // the steps above it have already run.
            try
            {
                MenuItem_CheckForExit.IsChecked = Settings.Default.CanClose;
                }
            catch (Exception)
            {

                new DialogOkCancel("При инициализации произоша ошибка", "Ошибка");
            }
            

           

        }
        catch (Exception _ex)
        {
            // Only the exception Source is shown here, not its message.
            new DialogOkCancel("При инициализации произоша ошибка: " + _ex.Source, "Ошибка");
        }




    }


    /// <summary>
    /// Gets the class logger and traces the runtime version, OS and command line, then hooks
    /// unhandled exceptions and points the two file targets into the save folder. Only the logger
    /// calls are in the try. NLog configuration must therefore define "run_log" and "info_log" as
    /// FileTarget, or the cast or the property writes throw into the constructor's catch.
    /// </summary>
    private static void CreatLog()
    {

        try
        {
            Log = LogManager.GetCurrentClassLogger();
            Log.Trace("Version: {0}", Environment.Version.ToString());
            Log.Trace("OS: {0}", Environment.OSVersion.ToString());
            Log.Trace("Command: {0}", Environment.CommandLine.ToString());
        }
        catch (Exception ex)
        {
            MessageBox.Show("Ошибка работы с логом!\n" + ex.Message);
        }

        // A second call would subscribe the handler again, so this is meant to run once per
        // process.
        AppDomain.CurrentDomain.UnhandledException += OnUnhandledException;

        // Flushing before the targets are changed writes any queued entries to the files they were
        // meant for.
        LogManager.Flush();
        var runLogTarget = (FileTarget)LogManager.Configuration.FindTargetByName("run_log");
        var infoLogTarget = (FileTarget)LogManager.Configuration.FindTargetByName("info_log");
        // With deletion on startup turned off, each run appends to the existing log files instead
        // of replacing them.
        runLogTarget.DeleteOldFileOnStartup = false;
        infoLogTarget.DeleteOldFileOnStartup = false;
        infoLogTarget.FileName = Settings.Default.PathSaveSetting + "\\Info.log";
        // This entry is written after the info target moves but before the run target moves.
        Log.Info("Включаем приложение");
        runLogTarget.FileName = Settings.Default.PathSaveSetting + "\\Application.log";
    }


    /// <summary>
    /// Logs the exception object and flushes so the entry reaches disk; it does not stop the
    /// process from terminating.
    /// </summary>
    private static void OnUnhandledException(object sender, UnhandledExceptionEventArgs e)
    {
        Log.Fatal("Unhandled exception: {0}", e.ExceptionObject);
        LogManager.Flush();
    }

    public void dockManager_Loaded(object sender, RoutedEventArgs args)
    {

       
        
    }
    private void Window_Loaded(object sender, RoutedEventArgs e)
    {
        
        // The registration input is the ID string followed directly by the MAC address string.
        string msgg = Config.cfg.GetID() + Config.cfg.GetMacAddress();    
         reg = new Register(msgg);

         // Passes false at startup, while MenuItem_CheckUpdate_Click passes true when the user
         // asks for a check.
         Updater.Instance().Run(Assembly.GetExecutingAssembly().GetName().Version, false);
        MenuItem_CheckUpdate.IsChecked = Settings.Default.CheckUpdate;

        

        dockManager.Loaded += dockManager_Loaded;

        // Each plugin found in the Plugins folder under the app base directory receives this
        // window in Initialize.
        foreach (IPlugin plugin in PluginLoader.Load(System.IO.Path.Combine(AppContext.BaseDirectory, "Plugins")))
            plugin.Initialize(this);

        

            // Saved titles go straight to PublishNewDocument in their saved order, without the
            // duplicate check CheckOpenDocument performs.
            listWindow = GetWindow();
            foreach (string val in listWindow)
            {
                PublishNewDocument(val);
            }

        try
        {
            // The setup prompt appears only when no terminal entries are loaded.
            if (_dataProvider.T2QItems.Count <= 0)
            {
                {
                    var dialog = new DialogYesNo("Вы хотите настроить соединения сейчас?", "Загрузка");
                    if (dialog.Result == MessageBoxResult.Yes)
                    {
                        // Opens or activates the terminal settings document, so the user can add
                        // connections right away.
                        CheckOpenDocument(Config.cfg.MainTerminalsSetting);

                        
                    }
                    
                }
            }
            
        }
        catch (Exception _ex)
        {
            new DialogOkCancel(_ex.ToString(), "Window_Loaded");


        }
    }


   



    /// <summary>
    /// Casts the stored object to List&lt;string&gt;; a stored object of any other type throws
    /// InvalidCastException here.
    /// </summary>
    private List<string> GetWindow()
    {

        var list = (List<string>)XMLHistory.GetXmlData(XMLHistory.FILENAME_WINDOW);
        
        return list;
    }


    /// <summary>
    /// The menu header text is used as the document title, so each header must exactly match one of
    /// the Config.cfg title strings that PublishNewDocument compares against.
    /// </summary>
    private void CreateNewDocument(object sender, RoutedEventArgs e)
    {
        CheckOpenDocument(((MenuItem)sender).Header.ToString());
    }

    /// <summary>
    /// Searches the open documents by title. For example, if "Orders" is already open, it is
    /// activated and the method returns; otherwise a new document is created.
    /// </summary>
    private void CheckOpenDocument(string title_document)
    {

        for (int i = 0; i < dockManager.Documents.Count; i++)
        {
            if (dockManager.Documents[i].Title == title_document)
            {
                dockManager.Documents[i].Activate();
                return;// Активируем Документ
            }
        }
        PublishNewDocument(title_document);
    }


    /// <summary>
    /// Compares the title with six Config.cfg titles and creates the matching view, giving each the
    /// same grey background (145, 158, 167) and activating it. A title that matches none adds
    /// nothing. The checks are separate ifs, so two config titles holding the same text would each
    /// create a view.
    /// </summary>
    private void PublishNewDocument(string baseDocTitle)
    {
        if (baseDocTitle == Config.cfg.MainfunctionStop)
        {
            var newDocument = new StopView
            {
                Name = "StopViewLayout",
                Title = baseDocTitle,
                Background = new SolidColorBrush(new Color { R = 145, G = 158, B = 167 }),
            };

            MyDocuments.Add(newDocument);
            newDocument.Activate();

        }
        if (baseDocTitle == Config.cfg.MainfunctionRm)
        {
            var newDocument = new RiskManager
            {
                Name = "RiskManLayout",
                Title = baseDocTitle,
                Background = new SolidColorBrush(new Color { R = 145, G = 158, B = 167 }),

            };

            

            MyDocuments.Add(newDocument);


            newDocument.Activate();

        }


        if (baseDocTitle == Config.cfg.MainTerminalsSetting)
        {
            var newDocument = new TerminalsSettings
            {

                Name = "BasicSetting",
                Title = baseDocTitle,
                Background = new SolidColorBrush(new Color { R = 145, G = 158, B = 167 }),

            };

            MyDocuments.Add(newDocument);
            newDocument.Activate();
        }

        //условие для таблицы Текущих Лимитов
        if (baseDocTitle == Config.cfg.MainMenuTtp)
        {
            var newDocument = new CuurentParam
            {
                Name = "CuurentParamViewLayout",
                Title = Config.cfg.MainMenuTtp,
                Background = new SolidColorBrush(new Color { R = 145, G = 158, B = 167 }),
            };

            MyDocuments.Add(newDocument);
            newDocument.Activate();

        }


        //условие для таблицы Ордеры
        if (baseDocTitle == Config.cfg.MainMenuOrders)
        {
            var newDocument = new TableOrders
            {
                Name = "TableOrdersViewLayout",
                Title = Config.cfg.MainMenuOrders,
                Background = new SolidColorBrush(new Color { R = 145, G = 158, B = 167 }),
                
            };

            MyDocuments.Add(newDocument);
            newDocument.Activate();
        }

        if (baseDocTitle == Config.cfg.MainMenuLimitByAccountsFuture)
        {
           
            var newDocument = new TableLimiteByAccount
            {
                Name = "TableLimiteByAccount",
                Title = Config.cfg.MainMenuLimitByAccountsFuture,
                Background = new SolidColorBrush(new Color { R = 145, G = 158, B = 167 }),
            };

            MyDocuments.Add(newDocument);
            newDocument.Activate();
        }



    }
    /// <summary>
    /// After this, the next Window_Closing saves an empty list, so no documents reopen on the next
    /// start.
    /// </summary>
    private void ClearDocumentsList(object sender, RoutedEventArgs e)
    {
        MyDocuments.Clear();
    }

    /// <summary>
    /// Rebuilds the title list from MyDocuments and writes it each time this runs, whether or not
    /// the close then goes ahead.
    /// </summary>
    private void Window_Closing(object sender, CancelEventArgs e)
    {
        listWindow.Clear();
        foreach (var doc in MyDocuments)
        {
            listWindow.Add(doc.Title);
        }
        SetWindow(listWindow);
    }
    private void SetWindow(List<string> list)
    {
        XMLHistory.SetXmlData(XMLHistory.FILENAME_WINDOW, list);
    }

    /// <summary>
    /// Toggles Topmost, swaps the button style between the two resources to match, and logs the
    /// change to ListBox_Logs.
    /// </summary>
    private void Button_TopMost_Click(object sender, RoutedEventArgs e)
    {
        if (!this.Topmost)
        {
            this.Topmost = true;
            Button_TopMost.Style = (Style)this.Resources["TopMost_ButtonStyle"];
            Config.cfg.SetLog(this.GetType().FullName +
                                     "." +
                                     MethodBase.GetCurrentMethod().Name +
                                     ": Свойство окна \"Поверх всех\" - поставлено",
                                     MainWindow.StaticRiskMan.ListBox_Logs,
                                     this.GetType(),
                                     MethodInfo.GetCurrentMethod());
        }
        else
        {
            this.Topmost = false;
            Button_TopMost.Style = (Style)this.Resources["TopMostOut_ButtonStyle"];
            Config.cfg.SetLog(this.GetType().FullName +
                                    "." +
                                    MethodBase.GetCurrentMethod().Name +
                                    ": Свойство окна \"Поверх всех\" - снято", ListBox_Logs, this.GetType(),
                                     MethodInfo.GetCurrentMethod());
        }

    }

    /// <summary>
    /// The status is taken from sender.ToString(). SUCCESS or QUIK_CONNECTED sets IsConn to true on
    /// every item named name; any other status sets it to false. A log line follows for each known
    /// status. For example, QUIK_DISCONNECTED clears IsConn and logs that the server is missing,
    /// while an unlisted status clears IsConn and logs nothing.
    /// </summary>
    public void Terminals_OnTerminalsConnectionChanged(string msgError, string name, bool isConnect, object sender)
    {

        if (sender.ToString() == "SUCCESS" || sender.ToString() == "QUIK_CONNECTED")
        {
            for (int i = 0; i < _dataProvider.T2QItems.Count; i++)
            {
                if (_dataProvider.T2QItems[i].Name == name)
                    _dataProvider.T2QItems[i].IsConn = true;
            }
        }


        else
        {
            for (int i = 0; i < _dataProvider.T2QItems.Count; i++)
            {
                if (_dataProvider.T2QItems[i].Name == name)
                    _dataProvider.T2QItems[i].IsConn = false;
            }
        }


        // Only a lost DLL connection also shows a message dialog; the other statuses only write to
        // the log.
        if (sender.ToString() == "DLL_DISCONNECTED")
        {
            Config.cfg.SetLog(" Соединение с терминалом \"" + name + "\" потеряно", ListBox_Logs, this.GetType(),
            MethodInfo.GetCurrentMethod());

            
            new DialogMessage("Соединение с терминалом \"" + name + "\" потеряно",
                                                    "Внимание");
            
        }
        if (sender.ToString() == "QUIK_DISCONNECTED")
        {
            Config.cfg.SetLog(" Соединение терминала \"" + name + "\" с сервером отсутствует",
            ListBox_Logs, this.GetType(),
            MethodInfo.GetCurrentMethod());
            
        }

        if (sender.ToString() == "QUIK_CONNECTED")
        {
            Config.cfg.SetLog(" Соединение терминала \"" + name + "\" с сервером установлено",
            ListBox_Logs, this.GetType(),
            MethodInfo.GetCurrentMethod());
            
        }

        if (sender.ToString() == "SUCCESS")
        {
            Config.cfg.SetLog(" Соединение с терминалом \"" + name + "\" установлено", ListBox_Logs, this.GetType(),
            MethodInfo.GetCurrentMethod());
            
        }

        if (sender.ToString() == "QUIK_TERMINAL_NOT_FOUND")
        {
            Config.cfg.SetLog(" Терминал \"" + name + "\" не запушен. Проверьте включены ли внешние транзакции", ListBox_Logs, this.GetType(),
            MethodInfo.GetCurrentMethod());
        }

    }

    /// <summary>
    /// Subscribed in Button_Connect_Click but does nothing with the transaction result.
    /// </summary>
    public void Terminals_OnTerminalsTransaction(object error, int tid, double orderId, string msgError)
    {

    }

    /// <summary>
    /// Logs only the account and message text; error, tid and orderId are not used.
    /// </summary>
    public void Terminals_OnTerminalsTransactionAcc(object error, int tid, double orderId, string msgError, string acc)
    {
        Config.cfg.SetLog("Cчет: " + acc + ";  Комментарий:  " + msgError, ListBox_Logs, this.GetType(),
        MethodInfo.GetCurrentMethod());
    }
    /// <summary>
    /// An unregistered user gets the registration message, or a default text when it is empty. A
    /// registered user connects only when terminals are configured and no QuikTerminals object
    /// exists yet.
    /// </summary>
    public void Button_Connect_Click(object sender, RoutedEventArgs e)
    {
        if (!this.reg.IsRun)
        {
            {
                if (reg.message.Length != 0)
                {
                    var m = new DialogOkCancel(reg.message, "Регистрация");
                }
                else
                {
                    var m = new DialogOkCancel("Вы не зарегистрированы", "Регистрация");
                }
                
            }
        }
        else
        {
                try
            {
                if (_dataProvider.T2QItems.Count > 0)
                {
                    if (Terminals == null)
                    {
                        Terminals = new QuikTerminals(_dataProvider);
                        Terminals.OnTerminalsConnectionChanged +=
                            Terminals_OnTerminalsConnectionChanged;
                        Terminals.OnTerminalsTransaction += Terminals_OnTerminalsTransaction;
                        Terminals.OnTerminalsTransactionAcc +=
                            Terminals_OnTerminalsTransactionAcc;

                        // The process check runs before Connects, after the event handlers are
                        // attached, so connection events raised during Connects reach them.
                        ProcessCheck checkProccess = new ProcessCheck();
                        checkProccess.Check();

                        

                            Terminals.Connects(ListBox_Logs);

                        // Swaps the enabled state of the connect and disconnect buttons and menu
                        // items, so the user cannot start a second connect while one exists.
                        Button_Connect.IsEnabled = false;
                        Button_Disconnect.IsEnabled = true;
                        MenuItem_RunConnect.IsEnabled = false;
                        MenuItem_RunDisconnect.IsEnabled = true;

                        }

                    }

                else
                {
                    new DialogOkCancel("Настроеных терминалов нет. Добавьте и попробуйте снова", "Ошибка");

                }
                
            }
            catch (Exception _ex)
            {
                // Errors go to ListBox_Logs rather than a dialog. If Connects threw, Terminals
                // stays assigned, so later clicks skip creating it.
                Config.cfg.SetLog(_ex.Message, MainWindow.StaticRiskMan.ListBox_Logs, this.GetType(),
                                      MethodInfo.GetCurrentMethod());
            }
        }
    }

    /// <summary>
    /// Building the tray icon here, after base.OnSourceInitialized, means the window's handle
    /// already exists.
    /// </summary>
    protected override void OnSourceInitialized(EventArgs e)
    {
        base.OnSourceInitialized(e);

        createTrayIcon();
    }

    /// <summary>
    /// Creates the NotifyIcon and its click handler only on the first call. Every call makes it
    /// visible and returns true.
    /// </summary>
    private bool createTrayIcon()
    {
        bool ret = false;
        if (TrayIcon == null)
        {
            TrayIcon = new System.Windows.Forms.NotifyIcon();
            TrayIcon.Icon = Properties.Resources.linechart_8075; //установка иконки

            TrayIcon.Text = "Риск менеджер"; // текст при наведении

            TrayMenu = Grid_Temp.Resources["TrayMenu"] as ContextMenu;

            // A left click toggles the window, and any other button opens TrayMenu and activates
            // the window. The event args are cast to the WinForms MouseEventArgs to read the
            // button.
            TrayIcon.Click += delegate(object sender, EventArgs e)
                              {
                                  if ((e as System.Windows.Forms.MouseEventArgs).Button == System.Windows.Forms.MouseButtons.Left)
                                  {
                                      ShowHideMainWindow(sender,null);
                                  }
                                  else
                                  {
                                      TrayMenu.IsOpen = true;
                                      this.Activate();
                                  }
                              }; 
            ret = true;
        }
        else ret = true;

        TrayIcon.Visible = true;

        return ret;
    }

    /// <summary>
    /// Closes the tray menu and toggles visibility, setting the first tray menu item to "Показать"
    /// (show) or "Скрыть" (hide); when showing, it restores the saved window state.
    /// </summary>
    private void ShowHideMainWindow(object sender, RoutedEventArgs e)
    {
        TrayMenu.IsOpen = false;
        if (this.IsVisible)
        {
            this.Hide();
            (TrayMenu.Items[0] as MenuItem).Header = "Показать";
        }
        else
        {
            this.Show();
            (TrayMenu.Items[0] as MenuItem).Header = "Скрыть";
            WindowState = CurrentWindowState;
            this.Activate();
        }
    }

    public WindowState CurrentWindowState
    {
        get { return fCurrentWindowState; }
        set { fCurrentWindowState = value; }
    }

    /// <summary>
    /// A minimized state is never stored, so restoring from the tray returns to Normal or
    /// Maximized; minimizing only relabels the first tray item to "Показать".
    /// </summary>
    protected override void OnStateChanged(EventArgs e)
    {
        base.OnStateChanged(e);
        if (WindowState == WindowState.Minimized)
        {
            (TrayMenu.Items[0] as MenuItem).Header = "Показать";
        }
        else CurrentWindowState = WindowState;
    }

    public bool CanClose
    {
        get { return fCanClose; }
        set { fCanClose = value; }
    }

    /// <summary>
    /// When the CanClose setting is true, the close is cancelled and the window hides to the tray.
    /// Otherwise the user confirms the exit, is asked whether to save history, and the tray icon is
    /// hidden so it does not remain after exit; answering No to the exit question cancels the
    /// close.
    /// </summary>
    protected override void OnClosing(CancelEventArgs e)
    {
        base.OnClosing(e);

        if (Settings.Default.CanClose) 
        {

            e.Cancel = true;
            CurrentWindowState = WindowState;

            (TrayMenu.Items[0] as MenuItem).Header = "Показать";

            Hide();
        }
        else
        {
            if (new DialogYesNo("Вы действительно хотите выйти?", "Внимание!").Result ==
                MessageBoxResult.Yes)
            {
              
                if (new DialogYesNo("Сохранить данные?", "Внимание!").Result == MessageBoxResult.Yes)
                {
                    _history.Save();
                }
                TrayIcon.Visible = false;
            }
            else
                e.Cancel = true;

        }


    }

    /// <summary>
    /// Uses the same two prompts as OnClosing, then ends the process with Environment.Exit(9),
    /// which does not go through OnClosing or the CanClose setting.
    /// </summary>
    private void MenuExitClick(object sender, RoutedEventArgs e)
    {

        if (new DialogYesNo("Вы действительно хотите выйти?", "Внимание!").Result == MessageBoxResult.Yes)
        {

            if (new DialogYesNo("Сохранить данные?", "Внимание!").Result == MessageBoxResult.Yes)
            {
                _history.Save();
            }
        }
        else return;

        TrayIcon.Visible = false;
        

        Environment.Exit(9);
    }



    /// <summary>
    /// The provider is cleared between stopping and restarting DDE, so it is emptied while no DDE
    /// server is running.
    /// </summary>
    private void Button_Refresh_Click(object sender, RoutedEventArgs e)
    {
        try
        {
            QuikUtil.StopDDE();
            _dataProvider.Clear();
            QuikUtil.StartDDE();

        }
        catch (Exception _ex)
        {
            new DialogOkCancel(_ex.ToString(), "button3_Click_1");
        }
    }

    private void MenuItem_SaveSettings_Click(object sender, RoutedEventArgs e)
    {
        try
        {
            _history.Save();
        }

        catch (Exception _ex)
        {
            new DialogOkCancel(_ex.ToString(), "MenuItem_SaveSettings_Click");
        }

    }

    /// <summary>
    /// Stores the checkbox state in the setting that OnClosing reads to choose between hiding and
    /// exiting.
    /// </summary>
    private void MenuItem_CheckForExit_Click(object sender, RoutedEventArgs e)
    {
        Settings.Default.CanClose = MenuItem_CheckForExit.IsChecked;
        Settings.Default.Save();
    }

    /// <summary>
    /// Requires configured terminals and a Yes answer. If no connection object exists, the call on
    /// Terminals throws, and the catch logs the message to ListBox_Logs.
    /// </summary>
    private void Button_Disconnect_Click(object sender, RoutedEventArgs e)
    {
        try
        {
            if (_dataProvider.T2QItems.Count > 0)
            {
                if (new DialogYesNo("Вы действительно хотите хотите разорвать \nвсе имеющиеся соединения?", "Внимание!").Result == MessageBoxResult.Yes)
                {
                    Terminals.Disconnect();
                    Terminals = null;
                    Button_Disconnect.IsEnabled = false;
                    Button_Connect.IsEnabled = true;
                    MenuItem_RunConnect.IsEnabled = true;
                    MenuItem_RunDisconnect.IsEnabled = false;
                    // This SetLog overload takes no ListBox argument.
                    Config.cfg.SetLog("Все имеющиеся соединения разорваны", this.GetType(), MethodInfo.GetCurrentMethod());
                }
                
            }
            else
            {
                new DialogOkCancel("Настроеных терминалов нет. Добавьте и попробуйте снова", "Ошибка");
                
            }
                

        }
        catch (Exception _ex)
        {
            Config.cfg.SetLog(_ex.Message, MainWindow.StaticRiskMan.ListBox_Logs, this.GetType(),
                                  MethodInfo.GetCurrentMethod());
        }
    }

    /// <summary>
    /// Close runs through OnClosing, so it honours the hide-to-tray setting.
    /// </summary>
    private void MenuItem_Exit_Click(object sender, RoutedEventArgs e)
    {
        Close();
    }

    private void MenuItem_About_Click(object sender, RoutedEventArgs e)
    {
        About about = new About();
        about.ShowDialog();
    }

    private void MenuItem_Feedback_Click(object sender, RoutedEventArgs e)
    {
        // UseShellExecute set to true lets the system's default handler open the address.
        Process.Start(new ProcessStartInfo("http://feedback.example") { UseShellExecute = true });
    }

    /// <summary>
    /// Saves the automatic-check flag first, then optionally runs a check with the true flag,
    /// matching the startup call's version argument.
    /// </summary>
    private void MenuItem_CheckUpdate_Click(object sender, RoutedEventArgs e)
    {
        Settings.Default.CheckUpdate = MenuItem_CheckUpdate.IsChecked;
        Settings.Default.Save();

        if (new DialogYesNo("Проверить обновление?", "Внимание").Result == MessageBoxResult.Yes)
        {
            Updater.Instance().Run(Assembly.GetExecutingAssembly().GetName().Version, true);
        }



    }

    /// <summary>
    /// Explorer is started only when the settings and log folder exists.
    /// </summary>
    private void MenuItem_LogFolder_Click(object sender, RoutedEventArgs e)
    {
        string dirPath = Settings.Default.PathSaveSetting;
        if (System.IO.Directory.Exists(dirPath))
            Process.Start("explorer", dirPath);
    }
    
    /// <summary>
    /// The settings window is modal, so the main window waits until it closes.
    /// </summary>
    private void MenuMainSettingClick_OnClick(object sender, RoutedEventArgs e)
    {
        var windows = new MainSetting();
        windows.ShowDialog();
    }
    }
}

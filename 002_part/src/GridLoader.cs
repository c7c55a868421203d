/*
 * Runs one queued request at a time on a BackgroundWorker and shows list results in bound
 * DataGridViews. Run takes the next request from SessionRegistry and stores its command and single
 * argument, and StartWorker marks the loader busy. OnDoWork calls the matching SBapi operation,
 * and list commands fill the shared items collection. OnRunWorkerCompleted copies items into the
 * grid that the command maps to, detaches its handlers and clears the busy flag. BindGrid lets
 * callers swap in their own grids, and syncRoot guards the flag, the bindings and Run.
 */
using SBapi = FenroVik.ScriptBox.SBapi;
using System.ComponentModel;
using System.Windows.Forms;
using System.Collections.ObjectModel;
using System.Globalization;
using System;
using System.Threading;
public static class GridLoader
{
    /// <summary>
    /// Created anew by each StartWorker call; its handlers are detached again on completion.
    /// </summary>
    private static BackgroundWorker worker;
    /// <summary>
    /// Lock for the busy flag, the grid bindings and Run; every acquisition waits at most 5000 ms.
    /// </summary>
    private static volatile object syncRoot = new object();
    /// <summary>
    /// Each grid starts as a new DataGridView of its own, so a fill that runs before BindGrid still
    /// succeeds but updates only that grid.
    /// </summary>
    private static DataGridView assemblyGrid = new DataGridView();
    private static DataGridView messageGrid = new DataGridView();
    private static DataGridView settingGrid = new DataGridView();
    private static DataGridView scriptGrid = new DataGridView();
    private static DataGridView scriptSettingGrid = new DataGridView();
    /// <summary>
    /// Written by OnDoWork on the worker thread and read by the Fill methods after completion; it
    /// is emptied at the start of each job.
    /// </summary>
    private static Collection<string> items = new Collection<string>();
    /// <summary>
    /// Only element 0 is ever set, from the second entry of the request taken in Run.
    /// </summary>
    private static string[] arguments = new string[1];
    /// <summary>
    /// True from StartWorker until OnRunWorkerCompleted; Run starts no new job while it is set.
    /// </summary>
    private static bool running;
    private static string command;
    /// <summary>
    /// Returns the busy flag under the lock; if the lock is not gained within 5000 ms, or an
    /// exception is logged, it reports false.
    /// </summary>
    public static bool IsReady()
    {
        bool result = false;
        try
        {
            if (Monitor.TryEnter(syncRoot, 5000))
            {
                result = running;
                Monitor.Exit(syncRoot);
            }
        }
        catch (Exception ex)
        {
            SBapi.FileIO.SystemExceptionLog(StringTable.y(-1930019826), ex);
        }

        return result;
    }
    /// <summary>
    /// Sets the busy flag under the lock; on a 5000 ms timeout the value is dropped and nothing is
    /// logged.
    /// </summary>
    public static void SetReady(bool value)
    {
        try
        {
            if (Monitor.TryEnter(syncRoot, 5000))
            {
                running = value;
                Monitor.Exit(syncRoot);
            }
        }
        catch (Exception ex)
        {
            SBapi.FileIO.SystemExceptionLog(StringTable.y(-1930019786), ex);
        }
    }
    /// <summary>
    /// Replaces the stored grid for a known name. An unknown name, a null or empty name, or a null
    /// grid leaves every binding unchanged, and nothing happens if the lock is not gained within
    /// 5000 ms.
    /// </summary>
    public static void BindGrid(string name, DataGridView grid)
    {
        try
        {
            if (!Monitor.TryEnter(syncRoot, 5000)) { return; }
            if (!string.IsNullOrEmpty(name) && grid != null)
            {
                if (name == StringTable.y(-1930024574))
                {
                    if (assemblyGrid != null)
                    {
                        // The rows of the grid being replaced are cleared before the swap, so the
                        // previously bound grid is left empty once it stops receiving updates.
                        assemblyGrid.Rows.Clear();
                        assemblyGrid = grid;
                    }
                    else
                    {
                        assemblyGrid = grid;
                    }
                }
                else if (name == StringTable.y(-1930024525))
                {
                    if (messageGrid != null)
                    {
                        messageGrid.Rows.Clear();
                        messageGrid = grid;
                    }
                    else
                    {
                        messageGrid = grid;
                    }
                }
                else if (name == StringTable.y(-1930024484))
                {
                    if (settingGrid != null)
                    {
                        settingGrid.Rows.Clear();
                        settingGrid = grid;
                    }
                    else
                    {
                        settingGrid = grid;
                    }
                }
                else if (name == StringTable.y(-1930024543))
                {
                    if (scriptGrid != null)
                    {
                        scriptGrid.Rows.Clear();
                        scriptGrid = grid;
                    }
                    else
                    {
                        scriptGrid = grid;
                    }
                }
                else if (name == StringTable.y(-1930024502))
                {
                    if (scriptSettingGrid != null)
                    {
                        scriptSettingGrid.Rows.Clear();
                        scriptSettingGrid = grid;
                    }
                    else
                    {
                        scriptSettingGrid = grid;
                    }
                }
            }
            Monitor.Exit(syncRoot);
        }
        catch (Exception ex)
        {
            SBapi.FileIO.SystemExceptionLog(StringTable.y(-1930019746), ex);
        }
    }
    /// <summary>
    /// Rebuilds the assembly grid from items. Rows are cleared first, so each row index matches its
    /// item index: with three items, rows 0 to 2 receive items 0 to 2. An empty list leaves the
    /// grid cleared and adds no column.
    /// </summary>
    private static void FillAssemblyGrid()
    {
        try
        {
            assemblyGrid.Rows.Clear();
            if (items.Count <= 0)
                return;
            assemblyGrid.RowHeadersWidth = 25;
            // The column is added only when none exists, so repeated fills reuse it instead of
            // adding another.
            if (assemblyGrid.Columns.Count == 0) { assemblyGrid.Columns.Add(StringTable.y(-1930019718), string.Empty); }
            for (int index = 0; index < items.Count; index++)
            {
                assemblyGrid.Rows.Add();
                assemblyGrid.Rows[index].Cells[0].Value = items[index].ToString(CultureInfo.CurrentCulture);
            }
        }
        catch (Exception ex)
        {
            SBapi.FileIO.SystemExceptionLog(StringTable.y(-1930019729), ex);
        }
    }
    /// <summary>
    /// Same steps as FillAssemblyGrid, applied to the message grid with its own column entry.
    /// </summary>
    private static void FillMessageGrid()
    {
        try
        {
            messageGrid.Rows.Clear();
            if (items.Count <= 0)
                return;
            messageGrid.RowHeadersWidth = 25;
            if (messageGrid.Columns.Count == 0) { messageGrid.Columns.Add(StringTable.y(-1930019400), string.Empty); }
            for (int index = 0; index < items.Count; index++)
            {
                messageGrid.Rows.Add();
                messageGrid.Rows[index].Cells[0].Value = items[index].ToString(CultureInfo.CurrentCulture);
            }
        }
        catch (Exception ex)
        {
            SBapi.FileIO.SystemExceptionLog(StringTable.y(-1930019414), ex);
        }
    }
    /// <summary>
    /// Same steps as FillAssemblyGrid, applied to the script grid.
    /// </summary>
    private static void FillScriptGrid()
    {
        try
        {
            scriptGrid.Rows.Clear();
            if (items.Count <= 0)
                return;
            scriptGrid.RowHeadersWidth = 25;
            if (scriptGrid.Columns.Count == 0) { scriptGrid.Columns.Add(StringTable.y(-1930019387), string.Empty); }
            for (int index = 0; index < items.Count; index++)
            {
                scriptGrid.Rows.Add();
                scriptGrid.Rows[index].Cells[0].Value = items[index].ToString(CultureInfo.CurrentCulture);
            }
        }
        catch (Exception ex)
        {
            SBapi.FileIO.SystemExceptionLog(StringTable.y(-1930019340), ex);
        }
    }
    /// <summary>
    /// Same steps as FillAssemblyGrid, applied to the setting grid.
    /// </summary>
    private static void FillSettingGrid()
    {
        try
        {
            settingGrid.Rows.Clear();
            if (items.Count <= 0)
                return;
            settingGrid.RowHeadersWidth = 25;
            if (settingGrid.Columns.Count == 0) { settingGrid.Columns.Add(StringTable.y(-1930019572), string.Empty); }
            for (int index = 0; index < items.Count; index++)
            {
                settingGrid.Rows.Add();
                settingGrid.Rows[index].Cells[0].Value = items[index].ToString(CultureInfo.CurrentCulture);
            }
        }
        catch (Exception ex)
        {
            SBapi.FileIO.SystemExceptionLog(StringTable.y(-1930019522), ex);
        }
    }
    private static void FillScriptSettingGrid()
    {
        try
        {
            scriptSettingGrid.Rows.Clear();
            if (items.Count <= 0)
                return;
            scriptSettingGrid.RowHeadersWidth = 25;
            // Uses the same column-name entry as FillSettingGrid.
            if (scriptSettingGrid.Columns.Count == 0) { scriptSettingGrid.Columns.Add(StringTable.y(-1930019572), string.Empty); }
            for (int index = 0; index < items.Count; index++)
            {
                scriptSettingGrid.Rows.Add();
                scriptSettingGrid.Rows[index].Cells[0].Value = items[index].ToString(CultureInfo.CurrentCulture);
            }
        }
        catch (Exception ex)
        {
            SBapi.FileIO.SystemExceptionLog(StringTable.y(-1930019511), ex);
        }
    }
    /// <summary>
    /// Runs on the worker thread and touches no grid. The purge, send and file-processing commands
    /// only act, while the other commands replace items with a list fetched through SBapi.
    /// Exceptions are logged here and not passed on to RunWorkerCompleted.
    /// </summary>
    private static void OnDoWork(object sender, DoWorkEventArgs e)
    {
        try
        {
            // Clearing first means that a command matching no branch, or one that only acts,
            // leaves items empty.
            items.Clear();
            if (command == StringTable.y(-1930023402))
            {
                SBapi.SB_Message.Purge(StringTable.y(-1930019482));
            }
            else if (command == StringTable.y(-1930023671))
            {
                SBapi.SB_Script.Send(arguments[0], StringTable.y(-1930019482));
            }
            else if (command == StringTable.y(-1930023624))
            {
                items = SBapi.SB_System.GetAssemblyList(StringTable.y(-1930019482));
            }
            else if (command == StringTable.y(-1930023633))
            {
                items = SBapi.SB_System.GetMessageList(StringTable.y(-1930019482));
            }
            else if (command == StringTable.y(-1930023611))
            {
                items = SBapi.SB_System.GetScriptList(StringTable.y(-1930019482));
            }
            else if (command == StringTable.y(-1930023600))
            {
                items = SBapi.SB_System.GetSettingList(StringTable.y(-1930019482));
            }
            else if (command == StringTable.y(-1930023561))
            {
                items = SBapi.SB_ScriptSetting.GetSettingList(arguments[0], StringTable.y(-1930019482));
            }
            else if (command == StringTable.y(-1930023655))
            {
                // Receives the whole arguments array, whose only entry is the second value of the
                // request.
                SBapi.FileIoInternal.ProcessFiles(arguments);
            }
        }
        catch (Exception ex)
        {
            SBapi.FileIO.SystemExceptionLog(StringTable.y(-1930019182), ex);
        }
    }
    /// <summary>
    /// Raised through the synchronization context captured by RunWorkerAsync, so when Run is called
    /// on the UI thread the grids are filled on that thread.
    /// </summary>
    private static void OnRunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
    {
        try
        {
            // Purge and send produce no list. The file command passes this check but matches no
            // fill branch, so it also fills nothing.
            if (!(command == StringTable.y(-1930023402)) && !(command == StringTable.y(-1930023671)))
            {
                if (command == StringTable.y(-1930023624))
                {
                    FillAssemblyGrid();
                }
                else if (command == StringTable.y(-1930023633))
                {
                    FillMessageGrid();
                }
                else if (command == StringTable.y(-1930023611))
                {
                    FillScriptGrid();
                }
                else if (command == StringTable.y(-1930023561))
                {
                    FillScriptSettingGrid();
                }
                else if (command == StringTable.y(-1930023600))
                {
                    FillSettingGrid();
                }
            }
            // Detaching the handlers and then clearing the busy flag lets the next Run create and
            // wire a fresh worker.
            worker.DoWork -= OnDoWork;
            worker.RunWorkerCompleted -= OnRunWorkerCompleted;
            SetReady(false);
        }
        catch (Exception ex)
        {
            SBapi.FileIO.SystemExceptionLog(StringTable.y(-1930019163), ex);
        }
    }
    /// <summary>
    /// The busy flag is set before RunWorkerAsync, so it stays true for the whole life of the job.
    /// </summary>
    private static void StartWorker()
    {
        SetReady(true);
        worker = new BackgroundWorker();
        worker.DoWork += OnDoWork;
        worker.RunWorkerCompleted += OnRunWorkerCompleted;
        worker.RunWorkerAsync();
    }
    /// <summary>
    /// Starts the next request only when no job is running and the local message bus status equals
    /// the expected string table entry. IsReady re-enters syncRoot, which Monitor allows on the
    /// same thread, and the call does nothing if the lock is not gained within 5000 ms.
    /// </summary>
    public static void Run()
    {
        if (Monitor.TryEnter(syncRoot, 5000))
        {
            if (!IsReady() && SBapi.CacheApplication.LocalMsgBusStatus == StringTable.y(-1930023761))
            {
                // Entry 0 is the command and entry 1 is its argument.
                string[] request = SessionRegistry.ar();
                command = request[0];
                arguments[0] = request[1];
                StartWorker();
            }
            Monitor.Exit(syncRoot);
        }
    }
}

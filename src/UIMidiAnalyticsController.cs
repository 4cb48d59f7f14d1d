/*
 * Drives a small Unity panel that analyzes one MIDI file and writes a CSV report. Pressing Process
 * reads the path from the MIDI input field and sets the static totalPart and timeScale settings on
 * ReportMidiAnalytics from two inputs. It then wraps the file bytes in a MidiAnalytics and exports
 * it into the report folder under a timestamped name. The Open Report button is enabled only after
 * a successful export and opens the saved reportPath, while showLog mirrors progress into the
 * results text and the console.
 */
using MidiCS;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using YoExts;

public class UIMidiAnalyticsController : Singleton<UIMidiAnalyticsController>
{
    [SerializeField]
    private InputField urlMidi;

    [SerializeField]
    private InputField urlReport;

    [SerializeField]
    private Button btnBrowseMidi;

    [SerializeField]
    private Button btnBrowseReport;

    [SerializeField]
    private Button btnProcess;

    [SerializeField]
    private Button btnOpenReport;

    [SerializeField]
    private Text txtResults;

    [SerializeField]
    private InputField ifTotalPart;

    [SerializeField]
    private InputField ifTimeScale;

    string filesPath;
    string reportPath;
    // Start is called before the first frame update
    void Start()
    {
        btnBrowseMidi.onClick.AddListener(btnBrowseMidiClick);
        btnBrowseReport.onClick.AddListener(btnBrowseReportClick);
        btnProcess.onClick.AddListener(btnProcessClick);
        btnOpenReport.onClick.AddListener(btnOpenReportClick);
    }

    /// <summary>
    /// Copies the path kept from the last Process run back into the MIDI field, and only logs a
    /// warning before any run. It also disables Open Report until the next export.
    /// </summary>
    void btnBrowseMidiClick()
    {
        if (filesPath == null || filesPath.Length == 0)
        {
            UnityEngine.Debug.LogWarning("filesPath == null || filesPath.Length == 0");
            return;
        }
        showLog(null);
        showLog("total file " + filesPath.Length);
        urlMidi.text = filesPath;
        btnOpenReport.interactable = false;
    }

    void btnBrowseReportClick()
    {
        var exportFolder = "";
        if (string.IsNullOrEmpty(exportFolder))
        {
            UnityEngine.Debug.LogWarning("openFolderPanel == null || openFolderPanel.Length == 0");
            return;
        }
        UnityEngine.Debug.Log("btnBrowseReportClick " + exportFolder[0]);
        urlReport.text = exportFolder;
    }

    void btnProcessClick()
    {
        try
        {
            filesPath = urlMidi.text.Trim();
            if (filesPath == null || filesPath.Length == 0)
            {
                UnityEngine.Debug.LogWarning("filesPath == null || filesPath.Length == 0");
                return;
            }
            showLog(null);
            showLog("Start process!");
            // Cleared first so that if the export fails, Open Report finds no path rather than the
            // previous report.
            reportPath = "";
            // Non-numeric text makes int.Parse or Convert.ToSingle throw; the catch below shows
            // the message and rethrows.
            ReportMidiAnalytics.totalPart = int.Parse(ifTotalPart.text.Trim());
            ReportMidiAnalytics.timeScale = Convert.ToSingle(ifTimeScale.text.Trim());
            List<MidiAnalytics> filesAnalytics = new List<MidiAnalytics>();
            MidiAnalytics ana = new MidiAnalytics(File.ReadAllBytes(filesPath));
            // Both a backslash and a forward slash end the directory part of the name.
            ana.fileName = filesPath.Substring(filesPath.LastIndexOfAny(new[] { '\\', '/' }) + 1);
            
            filesAnalytics.Add(ana);
            string exportFolder = urlReport.text.Trim();
            // CreateDirectory also creates any missing parent folders.
            if (!Directory.Exists(exportFolder))
            {
                Directory.CreateDirectory(exportFolder);
            }
            // The yyMMddHHmmss stamp gives each run a distinct file name unless two runs fall
            // within the same second.
            string currentTime = DateTime.Now.ToString("yyMMddHHmmss");
            reportPath = urlReport.text.Trim() + string.Format("/Report_Midi_Analytics_{0}.csv", currentTime);
            ReportMidiAnalytics.exportFile(reportPath, filesAnalytics);
            showLog("Export file: " + reportPath);
            showLog("Finished process!");
            btnOpenReport.interactable = true;
        }
        catch (Exception e)
        {
            UnityEngine.Debug.LogException(e);
            showLog(e.Message);
            throw;
        }
    }

    void btnOpenReportClick()
    {
        try
        {
            if (string.IsNullOrEmpty(reportPath))
            {
                UnityEngine.Debug.Log("reportPath is Null");
                showLog("reportPath is Null");
                return;
            }
            // The report file path is handed directly to Process.Start to open it.
            Process.Start(reportPath);
        }
        catch (Exception e)
        {
            UnityEngine.Debug.LogException(e);
            showLog(e.Message);
            throw;
        }
    }

    /// <summary>
    /// A null or empty log clears the results box; any other text is appended as a new line and
    /// also written to the console.
    /// </summary>
    public void showLog(string log)
    {
        if (string.IsNullOrEmpty(log))
        {
            txtResults.text = "";
            return;
        }
        UnityEngine.Debug.Log(log);
        txtResults.text += log + "\n";
    }
}

/*
 * Runs one synchronization behind a progress window that cannot be canceled, then tells the user
 * the outcome. Show hands SynchronizationService.Synchronize three callbacks: one for the final
 * result, one for a failed step and one for progress steps. The result and failure callbacks close
 * the progress window, show a warning dialog, record the error flag and text in IUserSettings, set
 * PeriodicSyncService.SynchronizationState and save the settings. The progress callback only
 * updates the window text or writes to the log.
 */
using GALLANIX.Localization;
using GALLANIX.MVVM;
using TELTALIA.Services;
using Microsoft.Extensions.Logging;
using SqliteExtensions.Synchronization;
using System;

namespace TELTALIA
{
    public class SynchronizationDialog
    {
        private readonly ILogger<SynchronizationDialog> logger;
        private readonly IWarningDialogPresenter warningDialog;
        private readonly SynchronizationService synchronizationService;
        private readonly IProgressPresenter progressPresenter;
        private readonly IUserSettings userSettings;
        private readonly Localizator localizator;
        private readonly PeriodicSyncService periodicSyncService;

        public SynchronizationDialog(ILogger<SynchronizationDialog> logger, IWarningDialogPresenter warningDialog,
            SynchronizationService synchronizationService, IProgressPresenter progressPresenter, IUserSettings userSettings,
            Localizator localizator, PeriodicSyncService periodicSyncService)
        {
            this.logger = logger;
            this.warningDialog = warningDialog;
            this.synchronizationService = synchronizationService;
            this.progressPresenter = progressPresenter;
            this.userSettings = userSettings;
            this.localizator = localizator;
            this.periodicSyncService = periodicSyncService;
        }

        /// <summary>
        /// onCompleted is optional and is called only from the result callback, so it does not run
        /// when synchronization ends through the failure callback.
        /// </summary>
        public void Show(Action<SynchronizationResult> onCompleted = null)
        {
            var options = new ProgresPresenterOptions
            {
                Title = localizator.GetTranslationByKey("Synchronization_In_Progress_Title"),
                CanBeCanceled = false
            };

            progressPresenter.Show(options, (cancelationToken, progress, completed) =>
            {
                progress.Report(localizator.GetTranslationByKey("Starting_Synchronization_Message"));
                synchronizationService.Synchronize((results) =>
                {
                    // The progress window is closed before any warning dialog appears.
                    completed();
                    if (results.Result == SynchronizationResult.CompletedSuccesfully)
                    {
                        warningDialog.Show("", localizator.GetTranslationByKey("Synchronization_Completed_Succesfully_Message"));
                        userSettings.LastSynchronizationFinishedWithErrors = false;
                        userSettings.ErrorDuringLastSynchronization = null;
                        periodicSyncService.SynchronizationState = SynchronizationState.CompletedSucesfully;
                    }
                    else
                    {
                        warningDialog.Show("", localizator.GetTranslationByKey("File_Not_Synchronized_Message"));
                        userSettings.LastSynchronizationFinishedWithErrors = true;
                        userSettings.ErrorDuringLastSynchronization = localizator.GetTranslationByKey("File_Not_Synchronized_Message");
                        periodicSyncService.SynchronizationState = SynchronizationState.CompletedWithErrors;

                    }
                    // Settings are saved before onCompleted runs, so the callback sees the
                    // recorded outcome.
                    userSettings.Save();
                    onCompleted?.Invoke(results.Result);
                }, (step, data) =>
                {
                    // Closes the progress window first and clears the stored error text; the
                    // branches below then set it again where needed.
                    completed();
                    userSettings.ErrorDuringLastSynchronization = null;

                    // A failure to get logs is shown under the connection title. The message is
                    // the report's ErrorMessage when data is a GetLogsWithErrorsProgressReport,
                    // and empty otherwise.
                    if (step == SynchronizationStep.GetLogsWithErrors)
                    {
                        var error = data as GetLogsWithErrorsProgressReport;
                        warningDialog.Show(localizator.GetTranslationByKey("Could_Not_Connect_To_Server_Title"), error != null ? error.ErrorMessage : "");
                        userSettings.LastSynchronizationFinishedWithErrors = true;
                        userSettings.ErrorDuringLastSynchronization = localizator.GetTranslationByKey("Could_Not_Connect_To_Server_Title") + Environment.NewLine + (error != null ? error.ErrorMessage : "");
                        periodicSyncService.SynchronizationState = SynchronizationState.CompletedWithErrors;
                    }
                    else if (step == SynchronizationStep.SynchronizationAlreadyInProgress)
                    {
                        // A synchronization that is already running is not recorded as an error
                        // and leaves SynchronizationState unchanged.
                        warningDialog.Show(localizator.GetTranslationByKey("Synchronization_Sync_In_Progress_Title"), localizator.GetTranslationByKey("Synchronization_Sync_In_Progress_Message"));
                        userSettings.LastSynchronizationFinishedWithErrors = false;
                        userSettings.ErrorDuringLastSynchronization = null;
                    }
                    else
                    {
                        // Any other failing step is shown with the step name as the title. The
                        // stored error text is the step name, a newline, then data's text.
                        warningDialog.Show(step.ToString(), data != null ? data.ToString() : "");
                        userSettings.LastSynchronizationFinishedWithErrors = true;
                        userSettings.ErrorDuringLastSynchronization = step.ToString() + Environment.NewLine + (data?.ToString() ?? "");
                        periodicSyncService.SynchronizationState = SynchronizationState.CompletedWithErrors;

                    }
                    userSettings.Save();
                }, (step, data) =>
                {

                    // The branches are tested in order: the three named steps, then the type of
                    // data, and LogsUploadedWithError last. A report for that step whose data is
                    // an Exception is therefore handled by the Exception branch.
                    if (step == SynchronizationStep.GettingLogsFromServer)
                    {
                        progress.Report(localizator.GetTranslationByKey("Synchronization_Checking_For_Changes_Message"));
                    }
                    else if (step == SynchronizationStep.DiffAndMerge)
                    {
                        progress.Report(localizator.GetTranslationByKey("Synchronization_Comparing_Changes_Message"));
                    }
                    else if (step == SynchronizationStep.UploadingLogsToServer)
                    {
                        progress.Report(localizator.GetTranslationByKey("Synchronization_Uploading_Logs"));
                    }
                    else if (data is Exception)
                    {
                        progress.Report(localizator.GetTranslationByKey("Synchronization_Unknown_Error"));
                        logger.LogError(data as Exception, "Error during synchronization.");
                    }
                    else if (data is FinishedAsyncActionProgressReport)
                    {
                        var r = data as FinishedAsyncActionProgressReport;
                        if (r.Result == AsyncActionResult.Sucess)
                        {
                            // The float casts avoid integer division, which would give 0 until the
                            // last file. For example, Executing 3 of ToExecute 4 gives 0.75 × 100
                            // = 75 after truncation to int, which string.Format inserts into the
                            // translated message.
                            Int32 percent = (int)(((float)r.Executing / (float)r.ToExecute) * 100);
                            progress.Report(string.Format(localizator.GetTranslationByKey("Synchronization_Transfering_File_Message"), percent));
                        }
                        else
                        {
                            progress.Report(localizator.GetTranslationByKey("Synchronization_File_Transfer_Error_Message"));
                        }
                    }
                    else if (step == SynchronizationStep.LogsUploadedWithError)
                    {
                        // Expects data to be a LogsUploadedWithErrorProgressReport. The window
                        // shows a generic message while the detailed error text goes only to the
                        // log.
                        var error = (data as LogsUploadedWithErrorProgressReport).ErrorMessage;
                        progress.Report(localizator.GetTranslationByKey("Synchronization_Generic_Error"));
                        logger.LogError("Uploading logs Error. " + error);
                    }
                }, false);
            });
        }
    }
}

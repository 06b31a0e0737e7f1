/*
 * Holds every text the server program shows, each as a static read-only property that returns a
 * fixed English literal, so the words are the same in every UI culture and no lookup can fail or
 * return null. Texts containing {0} or {1} need one argument per placeholder when they are
 * formatted, and string.Format throws FormatException when it gets fewer arguments than the
 * highest placeholder needs. The certificate step for bindings without a certificate, for example,
 * formats Protocol_0_uses_no_certificate with the binding's scheme and reports the result as
 * information.
 */
namespace Siemens.Automation.Portal.Server.Interactive
{
   /// <summary>
   /// The texts the server program shows. No resource file was shipped; these are the plain words
   /// their names give. {0} and {1} are filled in by string.Format.
   /// </summary>
   internal static class Resources
   {
      /// <summary>
      /// Result texts like this one end with a period, while progress texts such as
      /// Creating_accesscontrol_db have none.
      /// </summary>
      internal static string Accesscontrol_database_created => "Access control database created.";
      internal static string Accesscontrol_database_upgrade_completed => "Access control database upgrade completed.";
      internal static string Accesscontrol_database_upgrade_failed => "Access control database upgrade failed.";
      internal static string Alternatively_you_can_use_Run_as_administrator_context_menu_to_start_command_prompt_and_try_again => "Alternatively you can use the 'Run as administrator' context menu to start a command prompt and try again.";
      /// <summary>
      /// Worded as a yes/no question, like every text here that ends in a question mark; the
      /// property supplies only the words, not the handling of the answer.
      /// </summary>
      internal static string Backed_up_permissions_from_a_previous_server_installation_were_found__Do_you_want_to_restore_these_permissions => "Backed up permissions from a previous server installation were found. Do you want to restore these permissions?";
      /// <summary>
      /// {0} sits inside single quotes: formatting with the thumbprint AB12 gives "Certificate with
      /// the specified thumbprint 'AB12' can not be found.", and an empty argument still shows as
      /// ''.
      /// </summary>
      internal static string Certificate_with_specified_thumbprint_0_can_not_be_found => "Certificate with the specified thumbprint '{0}' can not be found.";
      /// <summary>
      /// Ends with a colon, as do Saved_configuration and
      /// Server_can_be_accessed_using_following_URIs, so it reads as a lead-in to whatever is
      /// written after it.
      /// </summary>
      internal static string Choose_an_existing_certificate_from_the_list_below_or_generate_a_new_self_signed_certificate => "Choose an existing certificate from the list below or generate a new self-signed certificate:";
      internal static string Create_a_new_self_signed_certificate => "Create a new self-signed certificate";
      internal static string Creating_accesscontrol_db => "Creating access control database";
      /// <summary>
      /// The quotes around {0} keep a folder path that contains spaces readable as one item in the
      /// message.
      /// </summary>
      internal static string Creating_configuration_directory_0 => "Creating configuration directory '{0}'.";
      internal static string Database_upgrade_completed => "Database upgrade completed.";
      internal static string Database_upgrade_failed => "Database upgrade failed.";
      internal static string Do_you_really_want_to_stop_the_service => "Do you really want to stop the service?";
      internal static string Do_you_want_to_proceed => "Do you want to proceed?";
      internal static string Do_you_want_to_proceed_anyway => "Do you want to proceed anyway?";
      internal static string Failed_to_acquire_repository_lock_Make_sure_there_are_no_other_running_server_instances_using_this_repository => "Failed to acquire the repository lock. Make sure there are no other running server instances using this repository.";
      /// <summary>
      /// {0} follows the colon and a space, so formatting with the text E gives "Failed to get the
      /// fully qualified host name: E".
      /// </summary>
      internal static string Failed_to_get_full_qualified_host_name_0 => "Failed to get the fully qualified host name: {0}";
      internal static string Failed_to_read_configuration => "Failed to read the configuration.";
      internal static string Failed_to_register_performance_counters_Reason_0 => "Failed to register performance counters. Reason: {0}";
      internal static string Failed_to_retrieve_information_abot_currently_active_listeners_Details_0 => "Failed to retrieve information about currently active listeners. Details: {0}";
      /// <summary>
      /// An int argument is written in the current culture's number format: -1 gives "Failed with
      /// exit code -1."
      /// </summary>
      internal static string Failed_with_exit_code_0 => "Failed with exit code {0}.";
      /// <summary>
      /// Has to be formatted before it is shown; unformatted, the question would contain the
      /// literal {0} instead of a file name.
      /// </summary>
      internal static string File_0_already_exists_Do_you_want_to_overwrite => "File '{0}' already exists. Do you want to overwrite it?";
      internal static string File_name_has_an_invalid_path_0 => "File name has an invalid path: {0}";
      internal static string For_more_information_about_applications_or_services_using_these_ports_use_netsh_command => "For more information about the applications or services using these ports use the netsh command.";
      /// <summary>
      /// Unlike most placeholders here, {0} has no quotes around it.
      /// </summary>
      internal static string Following_port_0_is_required_by_service => "The following port {0} is required by the service.";
      internal static string Installing_service => "Installing service";
      internal static string It_is_recommended_to_repeat_installation_with_differnet_port_number => "It is recommended to repeat the installation with a different port number.";
      internal static string Missing_certificate => "Missing certificate.";
      /// <summary>
      /// {0} comes after the colon, so the detail given as the argument ends the sentence without a
      /// closing period of its own.
      /// </summary>
      internal static string Operation_failed_0 => "Operation failed: {0}";
      internal static string Permisssions_from_a_previous_server_installation_could_not_be_restored => "Permissions from a previous server installation could not be restored.";
      internal static string Program_will_now_be_restarted_with_elevated_rights => "The program will now be restarted with elevated rights.";
      internal static string Project_performance_counter_category_already_exists_and_will_be_recreated => "Project performance counter category already exists and will be recreated.";
      internal static string Project_performance_counters_were_succesfully_created => "Project performance counters were successfully created.";
      internal static string Repository_performance_counter_category_already_exists_and_will_be_recreated => "Repository performance counter category already exists and will be recreated.";
      internal static string Repository_performance_counters_were_succesfully_created => "Repository performance counters were successfully created.";
      internal static string SSL_certificates_could_not_be_added => "SSL certificates could not be added.";
      internal static string SSL_certificates_successfully_added => "SSL certificates successfully added.";
      internal static string Saved_configuration => "Saved configuration:";
      internal static string Saving_configuration => "Saving configuration";
      internal static string Server_can_be_accessed_using_following_URIs => "Server can be accessed using the following URIs:";
      internal static string Server_is_currently_running__Some_log_files_may_be_incomplete => "Server is currently running. Some log files may be incomplete.";
      internal static string Service_could_not_be_started__See_Application_Event_Log_for_more_details => "Service could not be started. See the Application Event Log for more details.";
      internal static string Service_could_not_be_stopped => "Service could not be stopped.";
      internal static string Service_is_already_installed => "Service is already installed.";
      internal static string Service_is_already_running => "Service is already running.";
      internal static string Service_is_not_installed => "Service is not installed.";
      internal static string Service_is_not_running => "Service is not running.";
      internal static string Service_is_running => "Service is running.";
      internal static string Service_is_starting => "Service is starting.";
      internal static string Service_successfully_installed => "Service successfully installed.";
      internal static string Service_successfully_started => "Service successfully started.";
      internal static string Service_successfully_stopped => "Service successfully stopped.";
      internal static string Service_successfully_uninstalled => "Service successfully uninstalled.";
      internal static string Setting_up_SSL_certificates => "Setting up SSL certificates";
      internal static string Setting_up_permissions_for_configuration_directory => "Setting up permissions for the configuration directory";
      internal static string Starting_service => "Starting service";
      internal static string Stopping_service => "Stopping service";
      internal static string Successfully_zipped_logs_into_file_0 => "Successfully zipped logs into file '{0}'.";
      internal static string The_config_file_is_invalid_and_could_not_be_loaded => "The config file is invalid and could not be loaded.";
      internal static string The_requested_operation_requires_elevated_rights => "The requested operation requires elevated rights.";
      /// <summary>
      /// Takes the whole port list as the single argument {0}; the text adds no separators, so
      /// joining several ports is left to the caller.
      /// </summary>
      internal static string There_are_currently_active_listeners_on_ports_0 => "There are currently active listeners on ports {0}.";
      internal static string To_enable_secure_communication_you_must_provide_a_server_certificate => "To enable secure communication you must provide a server certificate.";
      internal static string Unable_to_ensure_that_required_ports_are_not_in_use => "Unable to ensure that the required ports are not in use.";
      internal static string Uninstalling_service => "Uninstalling service";
      internal static string Upgrade_of_database_for_for_project_0_failed => "Upgrade of the database for project '{0}' failed.";
      /// <summary>
      /// Returns the same text as Upgrading_accesscontrol_database on the next line; either name
      /// shows identical words.
      /// </summary>
      internal static string Upgrading_access_control_database => "Upgrading access control database";
      internal static string Upgrading_accesscontrol_database => "Upgrading access control database";
      internal static string Upgrading_database_for_project_0 => "Upgrading database for project '{0}'";
      internal static string Upgrading_databases => "Upgrading databases";
      internal static string Upgrading_project_databases => "Upgrading project databases";
      internal static string Upgrading_repository_database => "Upgrading repository database";
      /// <summary>
      /// Takes two arguments: {0} is the rejected value, quoted, and {1} is the list of allowed
      /// values; with X and "A, B" it reads "Value 'X' is not a valid performance profile. Allowed
      /// values are: A, B."
      /// </summary>
      internal static string Value_0_is_not_a_valid_performance_profile_Allowed_values_are_1 => "Value '{0}' is not a valid performance profile. Allowed values are: {1}.";
      internal static string You_can_view_Application_Event_Log_using_Event_Viewer => "You can view the Application Event Log using the Event Viewer.";
      internal static string You_have_selected_HTTPS_protocol_to_be_used_for_communication => "You have selected the HTTPS protocol to be used for communication.";
      /// <summary>
      /// {0} stands bare and no period follows, matching the other progress texts.
      /// </summary>
      internal static string Zipping_0 => "Zipping {0}";
      internal static string Zipping_relevant_entries_from_Application_Event_Logs => "Zipping relevant entries from the Application Event Logs";

      // Texts of the parts written for this program where none was shipped (installer, external
      // commands, certificate step).
      internal static string Installation_completed => "Installation completed.";
      /// <summary>
      /// Only states that the changes are rolled back; reading the property performs no rollback.
      /// </summary>
      internal static string Installation_failed_Changes_are_rolled_back => "Installation failed. The changes made so far are rolled back.";
      internal static string Uninstallation_completed => "Uninstallation completed.";
      internal static string Uninstallation_failed => "Uninstallation failed.";
      /// <summary>
      /// {0} comes last, after the colon, so the argument ends the sentence.
      /// </summary>
      internal static string Not_run_on_this_system_0 => "Not run on this system (stand-in): {0}";
      /// <summary>
      /// Two arguments: {0} is the command, quoted, and {1} is a duration in milliseconds. With
      /// tool and 5000 it reads "Command 'tool' did not end within 5000 ms."; a TimeSpan passed as
      /// {1} would print in its hh:mm:ss form in front of "ms".
      /// </summary>
      internal static string Command_0_did_not_end_within_1_ms => "Command '{0}' did not end within {1} ms.";
      /// <summary>
      /// Formatted by the certificate step for bindings that need no certificate, with {0} set to
      /// the binding's ToScheme result; the filled text goes to the feedback's Info output, and the
      /// step still reports success.
      /// </summary>
      internal static string Protocol_0_uses_no_certificate => "Protocol '{0}' uses no certificate.";
   }
}

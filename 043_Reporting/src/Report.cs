/*
 * A plain data holder for one report definition. It covers schedule settings, database connection
 * and query, output and zip options, email and FTP delivery details, and the last run's date and
 * status. It has no logic, and every value, including times, dates and ports, is stored as text or
 * a bool.
 */
using System.Windows.Forms;
using System.Data.SQLite;


namespace Reporting
{
    public class Report
    {
        public string report_id;
        public string report_name;
        public bool automated;
        public string report_day;
        public bool report_recurring;
        public string recurring_time;
        public string report_time;
        public string report_output_format;

        /// <summary>
        /// Database connection settings, kept as strings.
        /// </summary>
        public string  db_type;
        public string db_server_ip;
        public string database_name;
        public string db_server_username;
        public string db_server_password;
        public string report_qry;
        public bool zip;
        public string zip_password;
        public string email_list;
        public string email_subject;
        public string email_body;

        /// <summary>
        /// FTP settings. The port is text, so any code using it must handle a value that is not a
        /// number.
        /// </summary>
        public string ftp_Type;
        public string ftp_host_name;
        public string ftp_user_name;
        public string ftp_password;
        public string ftp_port;
        /// <summary>
        /// Results of the most recent run, stored as text.
        /// </summary>
        public string last_run_time;
        public string last_run_status;
        public string recurrering_type;
        public string recurring_description;
        public string start_date;
        public string end_date;
        public string report_title_format;
        public string query;
        public string email_profile;
        public string database_Profile;
        public string last_run_date;
        public string export_file_name;
        public string develery_type;
        public string folder_path;
    }
}

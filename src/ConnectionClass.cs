/*
 * Builds and opens MySQL connections from the application settings. Connection returns a new,
 * unopened connection and also keeps it in a static field. OpenConnection opens the one it is
 * given and turns a MySqlException into a false result. CloseConnection closes the one it is
 * given.
 */
using System;
using MySql.Data.MySqlClient;

namespace ZktecoAttendenceService
{
    class ConnectionClass
    {
        static MySqlConnection connection;
        static string server;
        static string database;
        static string uid;
        static string password;
        public MySqlConnection Connection()
        {
            server = Properties.Settings.Default.Server;
            database = Properties.Settings.Default.Database;
            uid = Properties.Settings.Default.Uid;
            password = Properties.Settings.Default.Password;
            string connectionString;
            // The four settings are joined as they are into key=value pairs, giving the form
            // "SERVER=…;DATABASE=…;UID=…;PASSWORD=…;".
            connectionString = "SERVER=" + server + ";" + "DATABASE=" +
            database + ";" + "UID=" + uid + ";" + "PASSWORD=" + password + ";";
            connection = new MySqlConnection(connectionString);
            return connection;
        }

        //open connection to database
        public bool OpenConnection(MySqlConnection connection)
        {
            try
            {
                connection.Open();
                Console.WriteLine("Connected !");
                return true;
            }
            catch (MySqlException ex)
            {
                // Only error numbers 0 and 1045 print a message. Any other MySqlException returns
                // false silently, and exceptions of other types are not caught here.
                switch (ex.Number)
                {
                    case 0:
                        Console.WriteLine("Cannot connect to server.  Contact administrator");
                        break;

                    case 1045:
                        Console.WriteLine("Invalid username/password, please try again");
                        break;
                }
                return false;
            }
        }

        //Close connection
        public bool CloseConnection(MySqlConnection connection)
        {
            try
            {
                // This first rebuilds the static connection from the settings. It is the argument,
                // not that new object, that gets closed.
                Connection();
                connection.Close();
                return true;
            }
            catch (MySqlException ex)
            {
                Console.WriteLine(ex.Message);
                return false;
            }
        }
    }
}

using System;
using System.Data;
using System.Data.SqlClient;
using System.Text ;
using System.Security.Cryptography;
using System.Configuration ;


namespace DAL_MinolinWS
{
    /// <summary>
    /// This Class Will Fetch Data From The Databse
    /// </summary>
    public class SQLHelper :IDisposable 
    {
        /// <summary>
        /// The value is in seconds: 1200 is 20 minutes, and 0 means no limit. Every Execute and Get
        /// method copies it onto the command, so a change through the property applies from the
        /// next call.
        /// </summary>
        private int _CommandTimeOut = 1200;
        #region "Internal Variables Of SQLHelper"
            
            private SqlConnection _SqlConn;
            private SqlDataAdapter _SqlAdap;
            private SqlCommand _SqlCmd;
            private SqlTransaction _Transaction;
        #endregion

        #region "Properties Expose By SQLHelper"
            public int CommandTimeOut
            {
                get
                {
                    return _CommandTimeOut;
                }
                set
                {
                    _CommandTimeOut = value;
                }
            }
        /// <summary>
        /// Read Only Property Which Expose SQLCommand Object Which Is In This Class
        /// </summary>
        public SqlCommand sqlCommand
        {
            get
            {
                return _SqlCmd;
            }
        }

        /// <summary>
        /// Read Only Property Which Expose SQLConnection Object Which Is In This Class
        /// </summary>
        public SqlConnection sqlConnection
        {
            get
            {
                return _SqlConn;
            }
        }
        /// <summary>
        /// Read Only Property Which Expose SQLTransaction Object Which Is In This Class
        /// </summary>
        public SqlTransaction sqlTransaction
        {
            get
            {
                return _Transaction;
            }
        }
        #endregion


        #region "Constructor And Destructor Of SQLHelper Class"
        public SQLHelper()
        {
            try
            {
                // The connection is opened as soon as the helper is built, so a bad setting or an
                // unreachable server fails the constructor. The helper should be disposed to
                // release the connection.
                OpenConnection();
                _SqlCmd = new SqlCommand();
                _SqlCmd .CommandTimeout = _CommandTimeOut;
                _SqlCmd.Connection = _SqlConn;
            }
            catch(Exception objExce)
            {
                throw objExce;
            }
        }
        #endregion
        #region "General Functions Of SQLHelper"
        /// <summary>
        /// This Function Will Connect To Database And Open The Connection
        /// </summary>
        private void OpenConnection()
        {
            try
            {
                if(_SqlConn == null){
                    // The connection string is kept encrypted in the "SqlConnectionString" app
                    // setting and is decrypted only when the connection is first created. A
                    // missing setting passes null to DeCryptData, which then throws.
                    _SqlConn=new SqlConnection(DeCryptData(ConfigurationSettings.AppSettings.Get("SqlConnectionString")));
                    _SqlConn.Open();
                }
                else if(_SqlConn.State == System.Data.ConnectionState.Broken ||_SqlConn.State == System.Data.ConnectionState.Closed ){
                    // A connection closed by an earlier call is reopened here. This is what lets
                    // one helper run several commands one after another.
                    _SqlConn.Open();
                }
            }
            catch(SqlException ex)
            {
                throw ex;    
            }
            
        }

        /// <summary>
        /// This Function Will Close Datbase Connection
        /// </summary>
        public void CloseConnection()
        {
            try
            {
                    // _SqlConn must already exist, which the constructor makes sure of by opening
                    // it. Closing an already closed connection is skipped, and so is closing one
                    // that carries a pending transaction, which closing would roll back.
                    if(_SqlConn.State != System.Data.ConnectionState.Closed && (_Transaction == null || _Transaction.Connection == null)){
                    _SqlConn.Close();
                }
            }
            catch(SqlException ex)
            {
                throw ex;  
            }
        }
        /// <summary>
        /// FOR ERROR REPORT SCENARIO
        /// </summary>
        public void Close_Connection()
        {
            
            try
            {
                    // A null _SqlConn raises NullReferenceException here. That exception is not
                    // caught, because only SqlException is swallowed. A pending transaction keeps
                    // the connection open, so that the caller can still roll it back.
                    if(_SqlConn.State != System.Data.ConnectionState.Closed && (_Transaction == null || _Transaction.Connection == null)){
                        
                    _SqlConn.Close();
                }
                
            }
            catch(SqlException exSql)
            {
            }
           
        }

        /// <summary>
        /// This Will Destroy All Object In This Class
        /// </summary>
        public void Dispose()
        {

            try
            {
                if(!(_SqlConn == null))
                {

                        if(_SqlConn.State != System.Data.ConnectionState.Closed){
                        _SqlConn.Close();
                    }
                    // SqlConnection.Dispose may be called more than once, so the repeat below does
                    // no harm.
                    _SqlConn.Dispose();

                }
                    if(!(_SqlConn == null)){

                    _SqlConn.Dispose();
                }
            }
            catch(Exception objExce)
            {
                throw (objExce);
            }


        }
        #endregion

        #region "Functions To Execute Any SQL Command"
        /// <summary>
        /// This Function Will Connect To DataBase And Create A Transaction(Can Use [Commit Or Rollback] To Commit And End Transaction Respectively).
        /// Note : Also It Automatically Fill The SQLCommand Property With Connection And Transaction Object
        /// </summary>
        public void BeginTransaction()
        {
            // A transaction needs the connection open. _SqlCmd carries the transaction, so the
            // later AttachParam-based calls run inside it. ExecuteNonQueries(string) builds its
            // own command and does not.
            try
            {
                //Call The OpenConnection  Function
                OpenConnection();
                //Set The _Transaction As The Transation Object Which Is Formed By _SqlConn
                _Transaction=_SqlConn.BeginTransaction();
                //Set The SqlCommand Object Property Transaction As _Transaction
                _SqlCmd.Transaction=_Transaction;
            }
            catch(SqlException ex)
            {
                //Throw The Exception
                throw ex;
            }

        }


        /// <summary>
        /// This Function Will Commit Any Change In Database Made By User Through The Transaction Object.
        /// Note : Call The BeginTransaction Method First To Enable The Transaction Object
        /// </summary>
        public void CommitTransaction()
        {
            // If BeginTransaction was not called first, _Transaction is null. The
            // NullReferenceException passes through, because the catch takes only SqlException.
            try
            {
                //Commit Any Changes
                _Transaction.Commit();
            }
            catch(SqlException ex)
            {
                //Throw The Exception
                throw ex;
            }
        }

        /// <summary>
        /// This Function Will End Transaction With The Changes
        /// Note : Call The BeginTransaction Method First To Enable The Transaction Object
        /// </summary>
        public void RollbackTransaction()
        {
            // Rollback throws InvalidOperationException when the transaction has already been
            // committed or rolled back.
            try
            {
                //End Any Changes
                _Transaction.Rollback();
            }
            catch(SqlException ex)
            {
                //Throw The Exception
                throw ex;
            }
        }
        /// <summary>
        /// #####################################################################################
        /// This Function Will Execute An SQL Command And Return The Result As A First Column And First Row In An Object
        /// </summary>
        /// <param name="Commandtext">SQL Command Text</param>
        /// <param name="Commandtype">Command Type As System.Data.CommandType.Text,StoreProcedure,etc With That Name</param>
        /// <param name="AttachParam">This Says That You Want A Clean SQL Command Object Or Want To Use Existing SQL Command Object With Its Paramters</param>
        /// <returns>First Row And First Column Will Be Returned As An Object</returns>
        public object ExecuteScalar(string Commandtext, CommandType Commandtype, bool AttachParam)
        {
            try
            {
                //Open Connection
                OpenConnection();

                if(_SqlCmd == null){
                    _SqlCmd=new SqlCommand ();
                }

                if(!AttachParam){
                    // Pass AttachParam as true to keep parameters added through AddParameter. Pass
                    // false to run with an empty collection. The usual order is AddParameter
                    // calls, then an Execute call with true.
                    _SqlCmd.Parameters.Clear();
                }

                //Set The Property Of SQL Command Object
                _SqlCmd.CommandText=Commandtext;
                _SqlCmd.CommandTimeout = _CommandTimeOut;
                _SqlCmd.CommandType = Commandtype;
                _SqlCmd.Connection=_SqlConn ;

                //Execute The Command
                object objReturn= _SqlCmd.ExecuteScalar();
                //Close Connection
                CloseConnection();

                //Retrun The Value
                return objReturn;
            }
            catch (Exception objExce)
            {
                // Close_Connection swallows SqlException, so a failure while closing does not hide
                // the original error rethrown on the next line.
                Close_Connection();
                throw (objExce);
            }
        }



        /// <summary>
        /// This Function Will Execute  An SQL Command Which Do Change In The Database (Which Is Not
        /// Returning Any Value From DataBase (Data Manipulation Language Query)
        /// </summary>
        /// <param name="Commandtext">SQL Command Text</param>
        /// <param name="Commandtype">Command Type As System.Data.CommandType.Text,StoreProcedure,etc With That Name</param>
        /// <param name="AttachParam">This Says That You Want A Clean SQL Command Object Or Want To Use Existing SQL Command Object With Its Paramters</param>
        public void ExecuteNonQuery(string Commandtext, CommandType Commandtype, bool AttachParam)
        {
            try
            {
                OpenConnection();

                if(_SqlCmd== null){
                    _SqlCmd=new SqlCommand ();
                }

                if(!AttachParam){
                    _SqlCmd.Parameters.Clear();
                }

                //Set Property Of SQLCommand
                _SqlCmd.CommandText=Commandtext;
                _SqlCmd.CommandTimeout = _CommandTimeOut;
                _SqlCmd.CommandType =Commandtype ;
                _SqlCmd.Connection=_SqlConn ;

                //Execute The SQL Command
                _SqlCmd.ExecuteNonQuery();

                //Close The Connection
                CloseConnection();
            }
            catch(Exception objExce)
            {
                Close_Connection();
                throw (objExce);
            }
        }

      
        public Int32 ExecuteNonQueries(string sSql)
        {
            Int32 iCount=0;
            try
            {
                OpenConnection();
                SqlCommand objCmd = new SqlCommand(sSql);
                objCmd.Connection = _SqlConn;
                objCmd.CommandType = CommandType.Text;
                // This uses a fresh command with none of the helper's parameters or transaction
                // and the default 30-second timeout. If a transaction is pending on the shared
                // connection, ADO.NET rejects the command because its Transaction is not set.
                iCount = objCmd.ExecuteNonQuery();
                CloseConnection();
                return iCount;
            }
            catch (Exception objExce)
            {
                Close_Connection();
                throw (objExce);
            }

        }

        /// <summary>
        /// This Function Will Execute  An SQL Command Which Do Change In The Database (Which Is Not
        /// Returning Any Value From DataBase (Data Manipulation Language Query)
        /// </summary>
        /// <param name="Commandtext">SQL Command Text</param>
        /// <param name="Commandtype">Command Type As System.Data.CommandType.Text,StoreProcedure,etc With That Name</param>
        /// <param name="AttachParam">This Says That You Want A Clean SQL Command Object Or Want To Use Existing SQL Command Object With Its Paramters</param>
        public Int32 ExecuteNonQueries(string Commandtext, CommandType Commandtype, bool AttachParam)
        {
            try
            {
                OpenConnection();

                if(_SqlCmd== null){
                    _SqlCmd=new SqlCommand ();
                }

                if(!AttachParam){
                    _SqlCmd.Parameters.Clear();
                }

                //Set Property Of SQLCommand
                _SqlCmd.CommandText=Commandtext;
                _SqlCmd.CommandTimeout = _CommandTimeOut;
                _SqlCmd.CommandType =Commandtype ;
                _SqlCmd.Connection=_SqlConn ;

                //Execute The SQL Command
                int iNoOfRows=_SqlCmd.ExecuteNonQuery();

                //Close The Connection
                CloseConnection();

                return iNoOfRows;
            }
            catch (Exception objExce)
            {
                Close_Connection();
                throw (objExce);
                
            }
        }

        
        /// <summary>
        /// This Function Will Execute  An SQL Command Which Will Return A Table From DataBase
        /// </summary>
        /// <param name="Commandtext">SQL Command Text</param>
        /// <param name="Commandtype">Command Type As System.Data.CommandType.Text,StoreProcedure,etc With That Name</param>
        /// <param name="AttachParam">This Says That You Want A Clean SQL Command Object Or Want To Use Existing SQL Command Object With Its Paramters</param>
        public DataSet GetDataset(string Commandtext, CommandType Commandtype, bool AttachParam)
        {
            try
            {
                OpenConnection();

                if(_SqlCmd== null){
                    _SqlCmd=new SqlCommand ();
                }

                if(!AttachParam){
                    _SqlCmd.Parameters.Clear();
                }

                //Set Property Of SQLCommand
                _SqlCmd.CommandText=Commandtext;
                _SqlCmd.CommandTimeout = _CommandTimeOut;
                _SqlCmd.CommandType =Commandtype ;
                _SqlCmd.Connection=_SqlConn ;
                //Create A Data Adapter
                _SqlAdap= new SqlDataAdapter(_SqlCmd);
                DataSet objDs=new DataSet ();


                
                // Fill leaves an already-open connection open, so the CloseConnection below is
                // still needed. Each result set in the batch becomes its own table in the DataSet:
                // two SELECTs give Tables[0] and Tables[1].
                _SqlAdap.Fill(objDs);

                //Close The Connection
                CloseConnection();
                
                return objDs;
            }
            catch (Exception objExce)
            {
                Close_Connection();
                throw (objExce);
                
            }
        }


        /// <summary>
        /// This Function Will Execute  An SQL Command Which Will Return A Reader Object To Read Multiple Rows From The Database
        /// </summary>
        /// <param name="Commandtext">SQL Command Text</param>
        /// <param name="Commandtype">Command Type As System.Data.CommandType.Text,StoreProcedure,etc With That Name</param>
        /// <param name="AttachParam">This Says That You Want A Clean SQL Command Object Or Want To Use Existing SQL Command Object With Its Paramters</param>
        public SqlDataReader GetDataReader(string Commandtext, CommandType Commandtype, bool AttachParam)
        {
            try
            {
                OpenConnection();

                if(_SqlCmd== null){
                    _SqlCmd=new SqlCommand ();
                }
                if(!AttachParam){
                    _SqlCmd.Parameters.Clear();
                }
                //Set Property Of SQLCommand
                _SqlCmd.CommandText=Commandtext;
                _SqlCmd.CommandType =Commandtype ;
                _SqlCmd.CommandTimeout = _CommandTimeOut;
                // The connection stays open so the caller can read. The caller must close the
                // reader and then call CloseConnection or Dispose. While this reader is open,
                // other commands on the same connection fail unless the connection string enables
                // multiple active result sets.
                _SqlCmd.Connection=_SqlConn ;

                //Execute Command And Return A Reader
                return _SqlCmd.ExecuteReader();

            }
            catch (Exception objExce)
            {
                Close_Connection();
                throw (objExce);
            }
        }

        #endregion
        #region "Functions Which Manipulate Parameters Of Sql Command Parameters"
        /// <summary>
        /// This Function Will Return The Value Of An Paramter From SQL Command Object
        /// </summary>
        /// <param name="ParameterName">Parameter Name Which You Want To Retrieve</param>
        /// <returns>Value Will Be Returned With That Parameter</returns>
        public object GetParameterValue(string ParameterName)
        {
            try
            {
                if(_SqlCmd.Parameters.Count>0){
                    // Parameters are stored under upper-cased names, so the lookup upper-cases as
                    // well. Null comes back when there are no parameters or the name is not found.
                    // A database NULL comes back as DBNull.Value, not null.
                    return _SqlCmd.Parameters[ParameterName.ToUpper ()].Value  ;}else{return null;}
            }
            catch(Exception objExce)
            {
                return null;
            }
        }

        /// <summary>
        /// This Function Will Add An Parameter To Sql Command Object
        /// </summary>
        /// <param name="ParameterName">Name Of The Parameter</param>
        /// <param name="ParameterType">Type Of The Paramerter</param>
        /// <returns>True Or False</returns>
        public Boolean AddParameter(string ParameterName, SqlDbType ParameterType)
        {
            try
            {
                // The parameter methods create the command when it is missing, so they never fail
                // for a null _SqlCmd. Failures such as a null name come back as false, not as an
                // exception.
                if(_SqlCmd== null){
                    _SqlCmd=new SqlCommand ();
                }

                //Add The Parameter To Collection
                _SqlCmd.Parameters.Add(ParameterName.ToUpper(),ParameterType);
                return true;
            }
            catch( Exception objExce)
            {
                return false;
            }
        }


        /// <summary>
        /// This Function Will Add An Parameter To Sql Command Object
        /// </summary>
        ///<param name="ParameterName">Name Of The Parameter</param>
        /// <param name="ParameterType">Type Of The Paramerter</param>
        /// <param name="ParameterSize">Size Of The Paramerter</param>
        /// <returns>True Or False</returns>
        public Boolean AddParameter(string ParameterName, SqlDbType ParameterType, int ParameterSize)
        {
            try
            {
                if(_SqlCmd== null){
                    _SqlCmd=new SqlCommand ();
                }

                //Add The Parameter To Collection
                _SqlCmd.Parameters.Add(new SqlParameter(ParameterName.ToUpper(),ParameterType,ParameterSize));
                return true;
            }
            catch(Exception ex)
            {
                return false;
            }
        }

        /// <summary>
        /// This Function Will Add An Parameter To Sql Command Object
        /// </summary>
        /// <param name="ParameterName">Name Of The Parameter</param>
        /// <param name="ParameterType">Type Of The Paramerter</param>
        /// <param name="ParameterSize">Size Of The Paramerter</param>
        /// <param name="ParamDir">Direction Of The Parameter As Input Or IN Or OUT</param>
        /// <returns>True Or False</returns>
        public Boolean AddParameter(string ParameterName, SqlDbType ParameterType, int ParameterSize, ParameterDirection ParamDir)
        {
            try
            {
                if(_SqlCmd== null){
                    _SqlCmd=new SqlCommand ();
                }

                //Add The Parameter To Collection
                _SqlCmd.Parameters.Add(new SqlParameter(ParameterName.ToUpper(),ParameterType,ParameterSize));
                // The new parameter is looked up by the same upper-cased name so its direction can
                // be set. If a parameter with this name already exists, the lookup finds that one
                // first.
                _SqlCmd.Parameters[ParameterName.ToUpper()].Direction=ParamDir;
                return true;
            }
            catch (Exception objExce)
            {
                return false;
            }
        }

        /// <summary>
        ///  This Function Will Add An Parameter To Sql Command Object
        /// </summary>
        /// <param name="ParameterName">Name Of The Parameter</param>
        /// <param name="ParameterType">Type Of The Paramerter</param>
        /// <param name="ParameterSize">Size Of The Paramerter</param>
        /// <param name="ParamDir">Direction Of The Parameter As Input Or IN Or OUT</param>
        /// <param name="Value">Value Of The Paramerter</param>
        /// <returns>True Or False</returns>
        public Boolean AddParameter(string ParameterName, SqlDbType ParameterType, int ParameterSize, ParameterDirection ParamDir, object Value)
        {
            try
            {
                if(_SqlCmd== null){
                    _SqlCmd=new SqlCommand ();
                }

                //Add The Parameter To Collection
                _SqlCmd.Parameters.Add(new SqlParameter(ParameterName.ToUpper(),ParameterType,ParameterSize));
                _SqlCmd.Parameters[ParameterName.ToUpper()].Direction=ParamDir;
                _SqlCmd.Parameters[ParameterName.ToUpper()].Value =Value;
                return true;
            }
            catch (Exception objExce)
            {
                return false;
            }
        }


        /// <summary>
        /// This Function Will Set The Value Of Parameter From SQL Command Object
        /// </summary>
        /// <param name="ParameterName">Name Of The Parameter</param>
        /// <param name="Value">Value Of The Paramerter</param>
        /// <returns>True Or False</returns>
        public Boolean SetParameterValue(string ParameterName, object Value)
        {
            try
            {
                if(_SqlCmd== null){
                    _SqlCmd=new SqlCommand ();
                }

                _SqlCmd.Parameters[ParameterName.ToUpper()].Value=Value ;
                // The direction is forced to Input. A parameter added as Output or InputOutput and
                // then set here no longer returns a value through GetParameterValue.
                _SqlCmd.Parameters[ParameterName.ToUpper()].Direction=ParameterDirection.Input ;
                return true;
            }
            catch(Exception ex)
            {
                return false;
            }
        }

        /// <summary>
        /// This Function Will Remove A Paramerer From SQL Command Object
        /// </summary>
        /// <param name="ParameterName">Name Of The Paramerter</param>
        /// <returns>True Or False</returns>
        public Boolean RemoveParameter(string ParameterName)
        {
            try
            {
                if(_SqlCmd== null){
                    _SqlCmd=new SqlCommand ();
                }

                // Removing a name that is not in the collection throws inside, and the method
                // returns false.
                _SqlCmd.Parameters.RemoveAt(ParameterName.ToUpper());
                return true;
            }
            catch(Exception ex)
            {
                return false;
            }
        }

        /// <summary>
        /// This Function Will Remove All Paramerter From A SQL Command Parameter
        /// </summary>
        /// <returns>True Or False</returns>
        public Boolean ClearAllParameter()
        {
            try
            {
                if(_SqlCmd== null){
                _SqlCmd=new SqlCommand ();
                }

                // This is the same reset that a call with AttachParam false does. It is useful
                // before building a new parameter list for a call that passes true.
                _SqlCmd.Parameters.Clear();
                return true;
            }
            catch(Exception ex)
            {
                return false;
            }
        }


        #endregion

        #region "Internal Functions"
        /// <summary>
        /// Will Connect To Database And Retrun The Connection 
        /// </summary>
        public SqlConnection GetDataBaseConnection()
        {
            try
            {
                
                // Each call returns a new connection, separate from _SqlConn. The caller owns it
                // and must close or dispose it. A new connection is never Open, so this check
                // always leads to Open.
                SqlConnection objConn=new SqlConnection(DeCryptData(ConfigurationSettings.AppSettings.Get("SqlConnectionString")));
                    if(objConn.State != System.Data.ConnectionState.Open){
                        
                    objConn.Open();


                }

                return objConn;
                
            }
            catch(SqlException ex)
            {
                throw ex;
                
            }
           
        }
        /// <summary>
        /// This Function Will Decrypt The Given String
        /// </summary>
        /// <param name="strToDeCrypt">Which String To Decrypt</param>
        /// <returns>Decrypted String</returns>
        private String DeCryptData(string  strToDeCrypt)
        {
           
            TripleDESCryptoServiceProvider mCrypto = new TripleDESCryptoServiceProvider();
            try
            {
                
                //Fillup The Security Variables
                string strKey= ConfigurationSettings.AppSettings.Get("sqlkey");
                string strIV = ConfigurationSettings.AppSettings.Get("sqliv");

                // The "sqlkey" setting must decode to 16 or 24 bytes. With any other length, or
                // with a weak 3DES key, the Key setter throws a CryptographicException.
                mCrypto.Key =Convert.FromBase64String(strKey); 
                // ECB mode does not use the IV. "sqliv" must still be valid Base64 of 8 bytes,
                // because it is parsed and assigned here.
                mCrypto.IV = Convert.FromBase64String(strIV);

                //Set The Mode
                mCrypto.Mode=CipherMode.ECB;
                //Set The Padding
                mCrypto.Padding=PaddingMode.PKCS7;

                // The setting must be Base64 text of the ciphertext. Its decoded length must be a
                // multiple of the 8-byte 3DES block, or TransformFinalBlock throws.
                byte [] byteRawStringToDecrypt = Convert.FromBase64String(strToDeCrypt);
                //Create An Instance To Decrypt 
                ICryptoTransform xDecrypt = mCrypto.CreateDecryptor ();   
                //Retrive The Decrypted String As Array Of Bytes
                byte[] byteResult=xDecrypt.TransformFinalBlock(byteRawStringToDecrypt,0,byteRawStringToDecrypt.Length);

                // The plaintext is read as ASCII, so a connection string must hold only ASCII
                // characters. Any byte above 127 turns into '?' and the connection string changes.
                return Encoding.ASCII.GetString (byteResult,0,byteResult.Length );
            }
           catch
            {
                throw; 
            }    
        }

        #endregion
      }
}

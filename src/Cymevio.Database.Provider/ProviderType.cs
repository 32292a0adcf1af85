namespace Cymevio.Database.Provider
{
    // Names that stand for one engine are aliases of one value (MongoDB/MongoDataSource = MongoDb, SQLite = SqlitePCL).
    public enum ProviderType
    {
        SqlitePCL, MySqlMono, MySql, MariaDb, PostgreNpg, PostgreLive, MongoDb,
        Access, Cassandra, CouchDb, DB2, Dbase, Dbf, EffiProz, ESRISHAPE, Excel2007, FireBird, Hive, HSqlDB, Informix, Ingres,
        Js, Lucene, Neo4j, NuoDb, Odbc, Odp12, OleDb, OracleLive, OracleOdp, RavenDb, Redis, SqlAzure, SqlCe,
        SqlServerSqlClient, Sybase, Teradata, XmlDb, XmlDbWin32, Wcf,
        SQLite = SqlitePCL, MongoDB = MongoDb, MongoDataSource = MongoDb
    }
}

-- The program's database (etc\evtato.db, SQLite), created on first use. Dates are stored as
-- 'yyyy-MM-dd HH:mm:ss' text. Folder 1 is the Inbox: it shows every job.
CREATE TABLE IF NOT EXISTS data (
	id INT PRIMARY KEY, jtitle TEXT, company TEXT, location TEXT, website TEXT,
	postid DATETIME, insert_date DATETIME, jobid TEXT, status TEXT, industry TEXT, refcode TEXT,
	salary TEXT, qualifications TEXT, education TEXT, contactinfo TEXT, contemail TEXT,
	contemail2 TEXT, jurl TEXT, description TEXT, memo TEXT, saved INT DEFAULT 0);
CREATE INDEX IF NOT EXISTS ix_data_jurl ON data (jurl);
CREATE TABLE IF NOT EXISTS SUBSETS (ID INT PRIMARY KEY, Name TEXT, Type INT, moddate DATETIME);
CREATE TABLE IF NOT EXISTS SUBSETREF (sid INT, did INT);
CREATE UNIQUE INDEX IF NOT EXISTS ix_subsetref ON SUBSETREF (sid, did);
INSERT OR IGNORE INTO SUBSETS (ID, Name, Type, moddate) VALUES (1, 'Inbox', 1, datetime('now', 'localtime'));

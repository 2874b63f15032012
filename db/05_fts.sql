-- Full-text search sessions of the QUAVABEX FTS adapter (OracleFTSDbAdapter): a search keeps the ids of the
-- documents it found under a session id, for later rules to join on.
-- Status codes in v_ErrorCode: 0 success, 1004 already exists, 1020 not found.

CREATE TABLE fts_session (
    code         text PRIMARY KEY,
    created_date timestamp NOT NULL
);

CREATE TABLE fts_sessiondata (
    code  text NOT NULL REFERENCES fts_session (code) ON DELETE CASCADE,
    value text
);

CREATE INDEX fts_sessiondata_code ON fts_sessiondata (code);

-- Opens a session; 1004 when the session id is taken.
CREATE OR REPLACE FUNCTION FTS_CREATESESSION(v_Code text, v_CreatedDate timestamp, OUT v_ErrorCode integer)
LANGUAGE plpgsql AS $$
BEGIN
    IF EXISTS (SELECT 1 FROM fts_session WHERE code = v_Code) THEN
        v_ErrorCode := 1004;
        RETURN;
    END IF;
    INSERT INTO fts_session (code, created_date) VALUES (v_Code, coalesce(v_CreatedDate, localtimestamp));
    v_ErrorCode := 0;
END $$;

-- Adds one document id to a session; 1020 when the session does not exist.
CREATE OR REPLACE FUNCTION FTS_CREATESESSIONDATA(v_Code text, v_Value text, OUT v_ErrorCode integer)
LANGUAGE plpgsql AS $$
BEGIN
    IF NOT EXISTS (SELECT 1 FROM fts_session WHERE code = v_Code) THEN
        v_ErrorCode := 1020;
        RETURN;
    END IF;
    INSERT INTO fts_sessiondata (code, value) VALUES (v_Code, v_Value);
    v_ErrorCode := 0;
END $$;

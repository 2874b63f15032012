-- Domains, domain logins, sessions and authorization (access object types, access objects,
-- permissions, ACL entries): the tables and one function per procedure that the Oracle domain,
-- session and authorization adapters of TELRARA.Security call. Access subjects are the table
-- telrara_access_subject of 01_principal.sql.
-- Codes are compared as given, logins case-insensitively (as the Oracle sessions of the adapters
-- do). The domain parameters of the authorization calls are accepted but not used: codes are
-- unique in the database.
-- Status codes in v_ErrorCode: 0 success, 1004 already exists, 1020 not found, 1021 ambiguous,
-- 1023 in use; 11020, 21020, 31020 not found for the 2nd, 3rd, 4th referenced entity.

CREATE TABLE telrara_domain
(
    code         text PRIMARY KEY,
    name         text,
    profile      text,
    createdby    text,
    createddate  timestamp,
    modifiedby   text,
    modifieddate timestamp
);

CREATE TABLE telrara_domain_login
(
    domain    text NOT NULL REFERENCES telrara_domain (code) ON DELETE CASCADE ON UPDATE CASCADE,
    login     text NOT NULL,
    logintype integer
);
CREATE UNIQUE INDEX telrara_domain_login_key ON telrara_domain_login (domain, lower(login));

-- expperiod: seconds since the last validation after which the session has expired
CREATE TABLE telrara_session
(
    sid             text PRIMARY KEY,
    domain          text NOT NULL,
    accesssubjectid text NOT NULL,
    createdby       text,
    createddate     timestamp,
    modifieddate    timestamp,
    expperiod       integer
);

CREATE TABLE telrara_access_object_type
(
    code         text PRIMARY KEY,
    name         text,
    createdby    text,
    createddate  timestamp,
    modifiedby   text,
    modifieddate timestamp
);

CREATE TABLE telrara_access_object
(
    code             text PRIMARY KEY,
    accessobjecttype text REFERENCES telrara_access_object_type (code) ON DELETE SET NULL,
    name             text,
    localcode        text,
    envid            text,
    createdby        text,
    createddate      timestamp,
    modifiedby       text,
    modifieddate     timestamp
);

CREATE TABLE telrara_permission
(
    code             text PRIMARY KEY,
    accessobjecttype text REFERENCES telrara_access_object_type (code) ON DELETE CASCADE,
    name             text,
    localcode        text,
    envid            text,
    createdby        text,
    createddate      timestamp,
    modifiedby       text,
    modifieddate     timestamp
);

-- accesstype: the int value of AccessType, 0 = Allow, 1 = Deny
CREATE TABLE telrara_acl
(
    accessobject  text NOT NULL REFERENCES telrara_access_object (code) ON DELETE CASCADE,
    accesssubject text NOT NULL REFERENCES telrara_access_subject (code),
    permission    text NOT NULL REFERENCES telrara_permission (code) ON DELETE CASCADE,
    accesstype    integer NOT NULL DEFAULT 0,
    PRIMARY KEY (accessobject, accesssubject, permission)
);

-- ============================================================ Domains

CREATE OR REPLACE FUNCTION TELRARA_GETDOMAIN(v_DomainId text, OUT cv_1 refcursor, OUT v_ErrorCode integer)
LANGUAGE plpgsql AS $$
BEGIN
    IF NOT EXISTS (SELECT 1 FROM telrara_domain WHERE code = v_DomainId) THEN
        v_ErrorCode := 1020;
        RETURN;
    END IF;
    OPEN cv_1 FOR
        SELECT code AS "CODE", createdby AS "CREATEDBY", createddate AS "CREATEDDATE",
               modifiedby AS "MODIFIEDBY", modifieddate AS "MODIFIEDDATE", name AS "NAME", profile AS "PROFILE"
          FROM telrara_domain WHERE code = v_DomainId;
    v_ErrorCode := 0;
END $$;

CREATE OR REPLACE FUNCTION TELRARA_GETDOMAINS(OUT cv_1 refcursor, OUT v_ErrorCode integer)
LANGUAGE plpgsql AS $$
BEGIN
    OPEN cv_1 FOR
        SELECT code AS "CODE", createdby AS "CREATEDBY", createddate AS "CREATEDDATE",
               modifiedby AS "MODIFIEDBY", modifieddate AS "MODIFIEDDATE", name AS "NAME", profile AS "PROFILE"
          FROM telrara_domain ORDER BY code;
    v_ErrorCode := 0;
END $$;

CREATE OR REPLACE FUNCTION TELRARA_CREATEDOMAIN(V_CODE text, v_Name text, v_CreatedDate timestamp, v_CreatedBy text,
    v_ModifiedDate timestamp, v_ModifiedBy text, v_Profile text, OUT v_ErrorCode integer)
LANGUAGE plpgsql AS $$
BEGIN
    IF EXISTS (SELECT 1 FROM telrara_domain WHERE code = V_CODE) THEN
        v_ErrorCode := 1004;
        RETURN;
    END IF;
    INSERT INTO telrara_domain (code, name, profile, createdby, createddate, modifiedby, modifieddate)
        VALUES (V_CODE, v_Name, v_Profile, v_CreatedBy, v_CreatedDate, v_ModifiedBy, v_ModifiedDate);
    v_ErrorCode := 0;
END $$;

CREATE OR REPLACE FUNCTION TELRARA_UPDATEDOMAIN(V_CODE text, v_Name text, v_CreatedDate timestamp, v_CreatedBy text,
    v_ModifiedDate timestamp, v_ModifiedBy text, v_Profile text, OUT v_ErrorCode integer)
LANGUAGE plpgsql AS $$
BEGIN
    UPDATE telrara_domain
       SET name = v_Name, profile = v_Profile, createdby = v_CreatedBy, createddate = v_CreatedDate,
           modifiedby = v_ModifiedBy, modifieddate = v_ModifiedDate
     WHERE code = V_CODE;
    v_ErrorCode := CASE WHEN FOUND THEN 0 ELSE 1020 END;
END $$;

CREATE OR REPLACE FUNCTION TELRARA_DELETEDOMAIN(V_CODE text, OUT v_ErrorCode integer)
LANGUAGE plpgsql AS $$
BEGIN
    DELETE FROM telrara_domain WHERE code = V_CODE;
    v_ErrorCode := CASE WHEN FOUND THEN 0 ELSE 1020 END;
END $$;

-- ============================================================ Domain logins

CREATE OR REPLACE FUNCTION TELRARA_CREATEDOMAINLOGIN(V_DOMAIN text, V_LOGIN text, V_LOGINTYPE integer,
    OUT v_ErrorCode integer)
LANGUAGE plpgsql AS $$
BEGIN
    IF NOT EXISTS (SELECT 1 FROM telrara_domain WHERE code = V_DOMAIN) THEN
        v_ErrorCode := 1020;
        RETURN;
    END IF;
    IF EXISTS (SELECT 1 FROM telrara_domain_login WHERE domain = V_DOMAIN AND lower(login) = lower(V_LOGIN)) THEN
        v_ErrorCode := 1004;
        RETURN;
    END IF;
    INSERT INTO telrara_domain_login (domain, login, logintype) VALUES (V_DOMAIN, V_LOGIN, V_LOGINTYPE);
    v_ErrorCode := 0;
END $$;

CREATE OR REPLACE FUNCTION TELRARA_UPDATEDOMAINLOGIN(V_DOMAIN text, V_OLDLOGIN text, V_NEWLOGIN text,
    OUT v_ErrorCode integer)
LANGUAGE plpgsql AS $$
BEGIN
    IF NOT EXISTS (SELECT 1 FROM telrara_domain WHERE code = V_DOMAIN) THEN
        v_ErrorCode := 11020;
        RETURN;
    END IF;
    IF NOT EXISTS (SELECT 1 FROM telrara_domain_login WHERE domain = V_DOMAIN AND lower(login) = lower(V_OLDLOGIN)) THEN
        v_ErrorCode := 1020;
        RETURN;
    END IF;
    IF lower(V_NEWLOGIN) <> lower(V_OLDLOGIN)
       AND EXISTS (SELECT 1 FROM telrara_domain_login WHERE domain = V_DOMAIN AND lower(login) = lower(V_NEWLOGIN)) THEN
        v_ErrorCode := 1004;
        RETURN;
    END IF;
    UPDATE telrara_domain_login SET login = V_NEWLOGIN WHERE domain = V_DOMAIN AND lower(login) = lower(V_OLDLOGIN);
    v_ErrorCode := 0;
END $$;

CREATE OR REPLACE FUNCTION TELRARA_DELETEDOMAINLOGIN(V_DOMAIN text, V_LOGIN text, OUT v_ErrorCode integer)
LANGUAGE plpgsql AS $$
BEGIN
    IF NOT EXISTS (SELECT 1 FROM telrara_domain WHERE code = V_DOMAIN) THEN
        v_ErrorCode := 11020;
        RETURN;
    END IF;
    DELETE FROM telrara_domain_login WHERE domain = V_DOMAIN AND lower(login) = lower(V_LOGIN);
    v_ErrorCode := CASE WHEN FOUND THEN 0 ELSE 1020 END;
END $$;

-- Deletes the login with its sessions and the users of that login (purged as TELRARA_PURGEUSER
-- does; its 1023 when other data still refers to a user's access subject).
CREATE OR REPLACE FUNCTION TELRARA_PURGEDOMAINLOGIN(V_DOMAIN text, V_LOGIN text, OUT v_ErrorCode integer)
LANGUAGE plpgsql AS $$
DECLARE
    l_code text;
BEGIN
    IF NOT EXISTS (SELECT 1 FROM telrara_domain WHERE code = V_DOMAIN) THEN
        v_ErrorCode := 11020;
        RETURN;
    END IF;
    IF NOT EXISTS (SELECT 1 FROM telrara_domain_login WHERE domain = V_DOMAIN AND lower(login) = lower(V_LOGIN)) THEN
        v_ErrorCode := 1020;
        RETURN;
    END IF;
    FOR l_code IN SELECT code FROM telrara_user WHERE lower(login) = lower(V_LOGIN) AND code IS NOT NULL LOOP
        SELECT p.v_errorcode INTO v_ErrorCode FROM telrara_purgeuser(v_domain => V_DOMAIN, v_code => l_code) p;
        IF v_ErrorCode <> 0 THEN
            RETURN;
        END IF;
    END LOOP;
    DELETE FROM telrara_user WHERE lower(login) = lower(V_LOGIN);
    DELETE FROM telrara_session WHERE domain = V_DOMAIN AND lower(accesssubjectid) = lower(V_LOGIN);
    DELETE FROM telrara_domain_login WHERE domain = V_DOMAIN AND lower(login) = lower(V_LOGIN);
    v_ErrorCode := 0;
END $$;

CREATE OR REPLACE FUNCTION TELRARA_GETDOMAINBYLOGIN(v_LoginId text, OUT cv_1 refcursor, OUT v_ErrorCode integer)
LANGUAGE plpgsql AS $$
DECLARE
    n integer;
BEGIN
    SELECT count(*) INTO n FROM telrara_domain_login WHERE lower(login) = lower(v_LoginId);
    IF n = 0 THEN
        v_ErrorCode := 1020;
        RETURN;
    ELSIF n > 1 THEN
        v_ErrorCode := 1021;
        RETURN;
    END IF;
    OPEN cv_1 FOR
        SELECT d.code AS "CODE", d.createdby AS "CREATEDBY", d.createddate AS "CREATEDDATE",
               d.modifiedby AS "MODIFIEDBY", d.modifieddate AS "MODIFIEDDATE", d.name AS "NAME", d.profile AS "PROFILE",
               l.login AS "LOGIN", l.logintype AS "LOGINTYPE"
          FROM telrara_domain_login l JOIN telrara_domain d ON d.code = l.domain
         WHERE lower(l.login) = lower(v_LoginId);
    v_ErrorCode := 0;
END $$;

-- ============================================================ Sessions

-- v_AccessSubjectId is what the session service sends: the login, or an access subject code
CREATE OR REPLACE FUNCTION TELRARA_CreateSession(v_Domain text, v_AccessSubjectId text, v_CreatedDate timestamp,
    v_CreatedBy text, v_ExpPeriod integer, OUT v_Sid text, OUT v_ErrorCode integer)
LANGUAGE plpgsql AS $$
BEGIN
    IF NOT EXISTS (SELECT 1 FROM telrara_domain_login WHERE domain = v_Domain AND lower(login) = lower(v_AccessSubjectId))
       AND NOT EXISTS (SELECT 1 FROM telrara_access_subject WHERE code = v_AccessSubjectId) THEN
        v_ErrorCode := 1020;
        RETURN;
    END IF;
    v_Sid := gen_random_uuid()::text;
    INSERT INTO telrara_session (sid, domain, accesssubjectid, createdby, createddate, modifieddate, expperiod)
        VALUES (v_Sid, v_Domain, v_AccessSubjectId, v_CreatedBy, v_CreatedDate, v_CreatedDate, v_ExpPeriod);
    v_ErrorCode := 0;
END $$;

-- A session not validated for its expiration period has expired (1004); otherwise its
-- modified date moves on to v_ModifiedDate.
CREATE OR REPLACE FUNCTION TELRARA_ValidateSession(v_Domain text, v_Sid text, v_ModifiedDate timestamp,
    OUT v_ErrorCode integer)
LANGUAGE plpgsql AS $$
DECLARE
    s telrara_session%ROWTYPE;
BEGIN
    SELECT * INTO s FROM telrara_session WHERE sid = v_Sid AND domain = v_Domain;
    IF NOT FOUND THEN
        v_ErrorCode := 1020;
        RETURN;
    END IF;
    IF s.modifieddate + make_interval(secs => s.expperiod) < v_ModifiedDate THEN
        v_ErrorCode := 1004;
        RETURN;
    END IF;
    UPDATE telrara_session SET modifieddate = v_ModifiedDate WHERE sid = v_Sid;
    v_ErrorCode := 0;
END $$;

CREATE OR REPLACE FUNCTION TELRARA_REMOVESESSION(v_Domain text, v_Sid text, OUT v_ErrorCode integer)
LANGUAGE plpgsql AS $$
BEGIN
    DELETE FROM telrara_session WHERE sid = v_Sid AND domain = v_Domain;
    v_ErrorCode := CASE WHEN FOUND THEN 0 ELSE 1020 END;
END $$;

-- Removes at most v_MaxCount (all if v_MaxCount <= 0) sessions of the domain not validated within
-- v_ExpPeriod seconds before v_ModifiedDate; returns their sids comma separated.
CREATE OR REPLACE FUNCTION TELRARA_CLEAREXPIREDSESSIONS(v_Domain text, v_ModifiedDate timestamp, v_ExpPeriod integer,
    v_MaxCount integer, OUT v_SidCSV text, OUT v_ErrorCode integer)
LANGUAGE plpgsql AS $$
BEGIN
    WITH expired AS (
        SELECT sid FROM telrara_session
         WHERE domain = v_Domain AND modifieddate + make_interval(secs => v_ExpPeriod) < v_ModifiedDate
         ORDER BY modifieddate
         LIMIT CASE WHEN v_MaxCount > 0 THEN v_MaxCount END
    ), removed AS (
        DELETE FROM telrara_session WHERE sid IN (SELECT sid FROM expired) RETURNING sid
    )
    SELECT string_agg(sid, ',') INTO v_SidCSV FROM removed;
    v_ErrorCode := 0;
END $$;

-- ============================================================ Access object types, access objects, permissions

CREATE OR REPLACE FUNCTION TELRARA_CREATEACCESSOBJECTTYPE(V_DOMAIN text, V_CODE text, v_Name text,
    v_CreatedDate timestamp, v_CreatedBy text, v_ModifiedDate timestamp, v_ModifiedBy text, OUT v_ErrorCode integer)
LANGUAGE plpgsql AS $$
BEGIN
    IF EXISTS (SELECT 1 FROM telrara_access_object_type WHERE code = V_CODE) THEN
        v_ErrorCode := 1004;
        RETURN;
    END IF;
    INSERT INTO telrara_access_object_type (code, name, createdby, createddate, modifiedby, modifieddate)
        VALUES (V_CODE, v_Name, v_CreatedBy, v_CreatedDate, v_ModifiedBy, v_ModifiedDate);
    v_ErrorCode := 0;
END $$;

-- V_ISDELETE = 1 deletes the permissions of the type and the ACL entries on them and on the
-- access objects of the type (those objects stay, without type); 0 refuses a type in use (1023).
CREATE OR REPLACE FUNCTION TELRARA_DELETEACCESSOBJECTTYPE(V_DOMAIN text, V_CODE text, V_ISDELETE integer,
    OUT v_ErrorCode integer)
LANGUAGE plpgsql AS $$
BEGIN
    IF NOT EXISTS (SELECT 1 FROM telrara_access_object_type WHERE code = V_CODE) THEN
        v_ErrorCode := 1020;
        RETURN;
    END IF;
    IF V_ISDELETE = 1 THEN
        DELETE FROM telrara_acl
         WHERE accessobject IN (SELECT code FROM telrara_access_object WHERE accessobjecttype = V_CODE);
    ELSIF EXISTS (SELECT 1 FROM telrara_permission WHERE accessobjecttype = V_CODE)
          OR EXISTS (SELECT 1 FROM telrara_access_object WHERE accessobjecttype = V_CODE) THEN
        v_ErrorCode := 1023;
        RETURN;
    END IF;
    DELETE FROM telrara_access_object_type WHERE code = V_CODE;
    v_ErrorCode := 0;
END $$;

CREATE OR REPLACE FUNCTION TELRARA_CREATEACCESSOBJECT(V_DOMAIN text, V_CODE text, v_ACCESSOBJECTTYPECODE text,
    v_Name text, v_CreatedDate timestamp, v_CreatedBy text, v_ModifiedDate timestamp, v_ModifiedBy text,
    V_LOCALCODE text, v_ENVID text, OUT v_ErrorCode integer)
LANGUAGE plpgsql AS $$
BEGIN
    IF v_ACCESSOBJECTTYPECODE IS NOT NULL
       AND NOT EXISTS (SELECT 1 FROM telrara_access_object_type WHERE code = v_ACCESSOBJECTTYPECODE) THEN
        v_ErrorCode := 1020;
        RETURN;
    END IF;
    IF EXISTS (SELECT 1 FROM telrara_access_object WHERE code = V_CODE) THEN
        v_ErrorCode := 1004;
        RETURN;
    END IF;
    INSERT INTO telrara_access_object (code, accessobjecttype, name, localcode, envid,
                                       createdby, createddate, modifiedby, modifieddate)
        VALUES (V_CODE, v_ACCESSOBJECTTYPECODE, v_Name, V_LOCALCODE, v_ENVID,
                v_CreatedBy, v_CreatedDate, v_ModifiedBy, v_ModifiedDate);
    v_ErrorCode := 0;
END $$;

CREATE OR REPLACE FUNCTION TELRARA_DELETEACCESSOBJECT(V_DOMAIN text, V_CODE text, OUT v_ErrorCode integer)
LANGUAGE plpgsql AS $$
BEGIN
    DELETE FROM telrara_access_object WHERE code = V_CODE;
    v_ErrorCode := CASE WHEN FOUND THEN 0 ELSE 1020 END;
END $$;

CREATE OR REPLACE FUNCTION TELRARA_CREATEPERMISSION(V_DOMAIN text, V_CODE text, v_ACCESSOBJECTTYPECODE text,
    v_Name text, v_CreatedDate timestamp, v_CreatedBy text, v_ModifiedDate timestamp, v_ModifiedBy text,
    V_LOCALCODE text, v_ENVID text, OUT v_ErrorCode integer)
LANGUAGE plpgsql AS $$
BEGIN
    IF v_ACCESSOBJECTTYPECODE IS NOT NULL
       AND NOT EXISTS (SELECT 1 FROM telrara_access_object_type WHERE code = v_ACCESSOBJECTTYPECODE) THEN
        v_ErrorCode := 1020;
        RETURN;
    END IF;
    IF EXISTS (SELECT 1 FROM telrara_permission WHERE code = V_CODE) THEN
        v_ErrorCode := 1004;
        RETURN;
    END IF;
    INSERT INTO telrara_permission (code, accessobjecttype, name, localcode, envid,
                                    createdby, createddate, modifiedby, modifieddate)
        VALUES (V_CODE, v_ACCESSOBJECTTYPECODE, v_Name, V_LOCALCODE, v_ENVID,
                v_CreatedBy, v_CreatedDate, v_ModifiedBy, v_ModifiedDate);
    v_ErrorCode := 0;
END $$;

CREATE OR REPLACE FUNCTION TELRARA_DELETEPERMISSION(V_DOMAIN text, V_CODE text, OUT v_ErrorCode integer)
LANGUAGE plpgsql AS $$
BEGIN
    DELETE FROM telrara_permission WHERE code = V_CODE;
    v_ErrorCode := CASE WHEN FOUND THEN 0 ELSE 1020 END;
END $$;

-- ============================================================ Access subjects

-- v_Type is the access subject type (1 user, 2 group, 3 role, 4 pool) sent as a string
CREATE OR REPLACE FUNCTION TELRARA_CREATEACCESSSUBJECT(V_DOMAIN text, V_CODE text, v_Type text, v_Name text,
    v_CreatedDate timestamp, v_CreatedBy text, v_ModifiedDate timestamp, v_ModifiedBy text,
    V_LOCALCODE text, v_ENVID text, OUT v_AccessSubjectId integer, OUT v_ErrorCode integer)
LANGUAGE plpgsql AS $$
BEGIN
    IF EXISTS (SELECT 1 FROM telrara_access_subject WHERE code = V_CODE) THEN
        v_ErrorCode := 1004;
        RETURN;
    END IF;
    INSERT INTO telrara_access_subject (code, name, type, localcode, envid, createdby, createddate, modifiedby, modifieddate)
        VALUES (V_CODE, v_Name, v_Type::integer, V_LOCALCODE, v_ENVID, v_CreatedBy, v_CreatedDate, v_ModifiedBy, v_ModifiedDate)
        RETURNING id INTO v_AccessSubjectId;
    v_ErrorCode := 0;
END $$;

-- 1023 while ACL entries or principals still refer to the access subject
CREATE OR REPLACE FUNCTION TELRARA_DELETEACCESSSUBJECT(V_DOMAIN text, V_CODE text, OUT v_ErrorCode integer)
LANGUAGE plpgsql AS $$
BEGIN
    DELETE FROM telrara_access_subject WHERE code = V_CODE;
    v_ErrorCode := CASE WHEN FOUND THEN 0 ELSE 1020 END;
EXCEPTION WHEN foreign_key_violation THEN
    v_ErrorCode := 1023;
END $$;

-- ============================================================ ACL

-- Sets the access type of the ACL entry, creating the entry when there is none
CREATE OR REPLACE FUNCTION TELRARA_UPDATEACL(V_DOMAIN text, V_TYPE integer, v_ASCode text, v_AOCode text,
    V_PERMISSIONCODE text, OUT v_ErrorCode integer)
LANGUAGE plpgsql AS $$
BEGIN
    IF NOT EXISTS (SELECT 1 FROM telrara_access_object WHERE code = v_AOCode) THEN
        v_ErrorCode := 11020;
    ELSIF NOT EXISTS (SELECT 1 FROM telrara_access_subject WHERE code = v_ASCode) THEN
        v_ErrorCode := 21020;
    ELSIF NOT EXISTS (SELECT 1 FROM telrara_permission WHERE code = V_PERMISSIONCODE) THEN
        v_ErrorCode := 31020;
    ELSE
        INSERT INTO telrara_acl (accessobject, accesssubject, permission, accesstype)
            VALUES (v_AOCode, v_ASCode, V_PERMISSIONCODE, V_TYPE)
            ON CONFLICT (accessobject, accesssubject, permission) DO UPDATE SET accesstype = EXCLUDED.accesstype;
        v_ErrorCode := 0;
    END IF;
END $$;

CREATE OR REPLACE FUNCTION TELRARA_DELETEACL(V_DOMAIN text, v_ASCode text, v_AOCode text, V_PERMISSIONCODE text,
    OUT v_ErrorCode integer)
LANGUAGE plpgsql AS $$
BEGIN
    IF NOT EXISTS (SELECT 1 FROM telrara_access_object WHERE code = v_AOCode) THEN
        v_ErrorCode := 11020;
    ELSIF NOT EXISTS (SELECT 1 FROM telrara_access_subject WHERE code = v_ASCode) THEN
        v_ErrorCode := 21020;
    ELSIF NOT EXISTS (SELECT 1 FROM telrara_permission WHERE code = V_PERMISSIONCODE) THEN
        v_ErrorCode := 31020;
    ELSE
        DELETE FROM telrara_acl
         WHERE accessobject = v_AOCode AND accesssubject = v_ASCode AND permission = V_PERMISSIONCODE;
        v_ErrorCode := CASE WHEN FOUND THEN 0 ELSE 1020 END;
    END IF;
END $$;

-- Deletes every ACL entry of the access subject
CREATE OR REPLACE FUNCTION TELRARA_DELETEACCESS(v_DomainId text, v_AccessSubjectCode text, OUT v_ErrorCode integer)
LANGUAGE plpgsql AS $$
BEGIN
    IF NOT EXISTS (SELECT 1 FROM telrara_access_subject WHERE code = v_AccessSubjectCode) THEN
        v_ErrorCode := 1020;
        RETURN;
    END IF;
    DELETE FROM telrara_acl WHERE accesssubject = v_AccessSubjectCode;
    v_ErrorCode := 0;
END $$;

CREATE OR REPLACE FUNCTION TELRARA_GETACLINFOBYAO(v_DomainId text, v_AccessObjectCode text, OUT cv_1 refcursor,
    OUT v_ErrorCode integer)
LANGUAGE plpgsql AS $$
BEGIN
    IF NOT EXISTS (SELECT 1 FROM telrara_access_object WHERE code = v_AccessObjectCode) THEN
        v_ErrorCode := 1020;
        RETURN;
    END IF;
    OPEN cv_1 FOR
        SELECT a.permission AS "PermissionCode", a.accesssubject AS "AccessSubjectCode",
               s.type::text AS "AccessSubjectType", a.accesstype AS "AccessType"
          FROM telrara_acl a JOIN telrara_access_subject s ON s.code = a.accesssubject
         WHERE a.accessobject = v_AccessObjectCode
         ORDER BY a.permission, a.accesssubject;
    v_ErrorCode := 0;
END $$;

-- ============================================================ Authorization checks
-- A set of access subjects (comma separated codes) is authorized for an access object and a
-- permission when an ACL entry of one of them allows it (accesstype 0) and none denies it.

CREATE OR REPLACE FUNCTION TELRARA_ISAUTHORIZED(v_DomainId text, V_ACCESSSUBJECTCODESCSV text,
    v_AccessObjectCode text, v_PermissionCode text, OUT v_IsAuthorized integer, OUT v_ErrorCode integer)
LANGUAGE plpgsql AS $$
DECLARE
    subjects text[] := string_to_array(V_ACCESSSUBJECTCODESCSV, ',');
BEGIN
    v_IsAuthorized := CASE WHEN
        EXISTS (SELECT 1 FROM telrara_acl
                 WHERE accessobject = v_AccessObjectCode AND permission = v_PermissionCode
                   AND accesssubject = ANY (subjects) AND accesstype = 0)
        AND NOT EXISTS (SELECT 1 FROM telrara_acl
                 WHERE accessobject = v_AccessObjectCode AND permission = v_PermissionCode
                   AND accesssubject = ANY (subjects) AND accesstype <> 0)
        THEN 1 ELSE 0 END;
    v_ErrorCode := 0;
END $$;

-- The access objects of the comma separated list v_AccessObjectCodeList that are authorized
CREATE OR REPLACE FUNCTION TELRARA_GETALLOWEDAOBYLIST(v_DomainId text, v_AccessSubjectCodesCSV text,
    v_AccessObjectCodeList text, v_PermissionCode text, OUT cv_1 refcursor)
LANGUAGE plpgsql AS $$
DECLARE
    subjects text[] := string_to_array(v_AccessSubjectCodesCSV, ',');
BEGIN
    OPEN cv_1 FOR
        SELECT a.accessobject AS "CODE"
          FROM telrara_acl a
         WHERE a.accessobject = ANY (string_to_array(v_AccessObjectCodeList, ','))
           AND a.permission = v_PermissionCode AND a.accesssubject = ANY (subjects)
         GROUP BY a.accessobject
        HAVING bool_and(a.accesstype = 0)
         ORDER BY a.accessobject;
END $$;

-- Every access object that is authorized
CREATE OR REPLACE FUNCTION TELRARA_GETALLOWEDACCESSOBJECTS(v_DomainId text, V_ACCESSSUBJECTCODESCSV text,
    v_PermissionCode text, OUT v_cv1 refcursor)
LANGUAGE plpgsql AS $$
DECLARE
    subjects text[] := string_to_array(V_ACCESSSUBJECTCODESCSV, ',');
BEGIN
    OPEN v_cv1 FOR
        SELECT a.accessobject AS "CODE"
          FROM telrara_acl a
         WHERE a.permission = v_PermissionCode AND a.accesssubject = ANY (subjects)
         GROUP BY a.accessobject
        HAVING bool_and(a.accesstype = 0)
         ORDER BY a.accessobject;
END $$;

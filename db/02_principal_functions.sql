-- One function per procedure of the Oracle principal adapter (same names and parameter names).
-- Status codes in v_ErrorCode: 0 success, 1004 exists, 1020 not found, 1021 ambiguous, 1023 in use,
-- 11020/11021 for the second entity of a call, -1004 user not found for the profile updates.
-- Domain parameters are accepted but not used: codes and logins are unique in the database.

-- Rows as the adapter's readers read them (live principals only).
CREATE OR REPLACE VIEW telrara_v_user AS
SELECT code AS "Code", accesssubjectcode AS "AccessSubjectCode", name AS "Name", login AS "Login",
       status AS "Status", source AS "Source", profile AS "Profile", firstname AS "FirstName",
       lastname AS "LastName", email AS "Email", createdby AS "CreatedBy", createddate AS "CreatedDate",
       modifiedby AS "ModifiedBy", modifieddate AS "ModifiedDate"
FROM telrara_user WHERE code IS NOT NULL AND isdeleted = 0;

CREATE OR REPLACE VIEW telrara_v_group AS
SELECT code AS "Code", accesssubjectcode AS "AccessSubjectCode", name AS "Name", description AS "Description",
       profile AS "Profile", source AS "Source", createdby AS "CreatedBy", createddate AS "CreatedDate",
       modifiedby AS "ModifiedBy", modifieddate AS "ModifiedDate"
FROM telrara_group WHERE isdeleted = 0;

CREATE OR REPLACE VIEW telrara_v_role AS
SELECT code AS "Code", accesssubjectcode AS "AccessSubjectCode", name AS "Name", description AS "Description",
       profile AS "Profile", envid AS "ENVID", createdby AS "CreatedBy", createddate AS "CreatedDate",
       modifiedby AS "ModifiedBy", modifieddate AS "ModifiedDate"
FROM telrara_role WHERE isdeleted = 0;

-- Status of a lookup by its number of matches.
CREATE OR REPLACE FUNCTION telrara_p_status(n bigint) RETURNS integer LANGUAGE sql IMMUTABLE AS
$$ SELECT CASE WHEN n = 0 THEN 1020 WHEN n = 1 THEN 0 ELSE 1021 END $$;

-- Opens a cursor over the rows of a view whose "Code" is in v_codes, ordered and paged as a search asks
-- (v_first rows skipped, at most v_limit rows; v_order names a column of the view).
CREATE OR REPLACE FUNCTION telrara_p_page(v_view text, v_codes text[], v_order text, v_direction text,
    v_first integer, v_limit integer) RETURNS refcursor LANGUAGE plpgsql AS $$
DECLARE l_cur refcursor; l_col text;
BEGIN
    SELECT attname INTO l_col FROM pg_attribute
    WHERE attrelid = v_view::regclass AND attnum > 0 AND lower(attname) = lower(v_order);
    OPEN l_cur FOR EXECUTE format('SELECT * FROM %I WHERE "Code" = ANY ($1) ORDER BY %I %s OFFSET $2 LIMIT $3',
        v_view, coalesce(l_col, 'Code'), CASE WHEN lower(v_direction) LIKE 'desc%' THEN 'DESC' ELSE 'ASC' END)
        USING v_codes, greatest(coalesce(v_first, 0), 0), CASE WHEN v_limit > 0 THEN v_limit END;
    RETURN l_cur;
END $$;

-- New access subject for a principal; returns its code.
CREATE OR REPLACE FUNCTION telrara_p_new_as(v_name text, v_type integer, v_envid text, v_createdby text,
    v_createddate timestamp, v_modifiedby text, v_modifieddate timestamp) RETURNS text LANGUAGE plpgsql AS $$
DECLARE l_code text := gen_random_uuid()::text;
BEGIN
    INSERT INTO telrara_access_subject (code, name, type, envid, createdby, createddate, modifiedby, modifieddate)
    VALUES (l_code, v_name, v_type, v_envid, v_createdby, coalesce(v_createddate, localtimestamp(0)),
            v_modifiedby, coalesce(v_modifieddate, localtimestamp(0)));
    RETURN l_code;
END $$;

---------------------------------------------------------------- users

CREATE OR REPLACE FUNCTION telrara_getuser(v_domain text, v_code text, OUT cv_1 refcursor, OUT v_errorcode integer)
LANGUAGE plpgsql AS $$
BEGIN
    v_errorcode := telrara_p_status((SELECT count(*) FROM telrara_v_user WHERE "Code" = v_code));
    IF v_errorcode = 0 THEN OPEN cv_1 FOR SELECT * FROM telrara_v_user WHERE "Code" = v_code; END IF;
END $$;

CREATE OR REPLACE FUNCTION telrara_getusers(v_domain text, OUT cv_1 refcursor, OUT v_errorcode integer)
LANGUAGE plpgsql AS $$
BEGIN
    OPEN cv_1 FOR SELECT * FROM telrara_v_user ORDER BY "Code";
    v_errorcode := 0;
END $$;

CREATE OR REPLACE FUNCTION telrara_searchusers(v_domain text, v_login text, v_status text, v_first integer,
    v_limit integer, v_direction text, v_order text, v_name text, v_group text, v_role text, v_email text,
    v_dateofbirthfrom timestamp, v_dateofbirthto timestamp, v_phone text, v_skype text, v_country integer,
    v_street text, v_city text, v_state text, v_zip text,
    OUT cv_1 refcursor, OUT v_totalcount integer, OUT v_errorcode integer)
LANGUAGE plpgsql AS $$
DECLARE l_codes text[];
BEGIN
    SELECT coalesce(array_agg(u.code), '{}') INTO l_codes FROM telrara_user u
    WHERE u.code IS NOT NULL AND u.isdeleted = 0
      AND (v_login IS NULL OR u.login ILIKE '%' || v_login || '%')
      AND (v_status IS NULL OR u.status::text = v_status
           OR lower(v_status) = CASE u.status WHEN 1 THEN 'active' WHEN 0 THEN 'disabled' END)
      AND (v_name IS NULL OR u.name ILIKE '%' || v_name || '%' OR u.firstname ILIKE '%' || v_name || '%'
           OR u.lastname ILIKE '%' || v_name || '%')
      AND (v_group IS NULL OR EXISTS (SELECT 1 FROM telrara_user_group ug JOIN telrara_group g ON g.code = ug.groupcode
           WHERE ug.usercode = u.code AND (g.code = v_group OR g.name ILIKE v_group)))
      AND (v_role IS NULL OR EXISTS (SELECT 1 FROM telrara_user_role ur JOIN telrara_role r ON r.code = ur.rolecode
           WHERE ur.usercode = u.code AND (r.code = v_role OR r.name ILIKE v_role)))
      AND (v_email IS NULL OR u.email ILIKE '%' || v_email || '%')
      AND (v_dateofbirthfrom IS NULL OR u.birthday >= v_dateofbirthfrom)
      AND (v_dateofbirthto IS NULL OR u.birthday <= v_dateofbirthto)
      AND (v_phone IS NULL OR u.phone ILIKE '%' || v_phone || '%' OR u.cellphone ILIKE '%' || v_phone || '%')
      AND (v_skype IS NULL OR u.skypeid ILIKE '%' || v_skype || '%')
      AND (coalesce(v_country, 0) = 0 OR u.country = v_country)
      AND (v_street IS NULL OR u.street ILIKE '%' || v_street || '%')
      AND (v_city IS NULL OR u.city ILIKE '%' || v_city || '%')
      AND (v_state IS NULL OR u.state ILIKE '%' || v_state || '%')
      AND (v_zip IS NULL OR u.zip ILIKE '%' || v_zip || '%');
    v_totalcount := cardinality(l_codes);
    cv_1 := telrara_p_page('telrara_v_user', l_codes, v_order, v_direction, v_first, v_limit);
    v_errorcode := 0;
END $$;

-- A row holding only the login (written by the authentication adapter) is taken over.
CREATE OR REPLACE FUNCTION telrara_createuser(v_domain text, v_code text, v_name text, v_createddate timestamp,
    v_createdby text, v_modifieddate timestamp, v_modifiedby text, v_status integer, v_profile text, v_login text,
    v_source integer, v_issystem integer, v_envid text, OUT v_errorcode integer)
LANGUAGE plpgsql AS $$
BEGIN
    IF EXISTS (SELECT 1 FROM telrara_user WHERE code = v_code OR (code IS NOT NULL AND lower(login) = lower(v_login))) THEN
        v_errorcode := 1004; RETURN;
    END IF;
    INSERT INTO telrara_user AS u (code, login, name, status, source, issystem, envid, profile, accesssubjectcode,
        createdby, createddate, modifiedby, modifieddate)
    VALUES (v_code, v_login, v_name, v_status, v_source, coalesce(v_issystem, 0), v_envid, v_profile,
        telrara_p_new_as(v_name, 1, v_envid, v_createdby, v_createddate, v_modifiedby, v_modifieddate),
        v_createdby, coalesce(v_createddate, localtimestamp(0)), v_modifiedby, coalesce(v_modifieddate, localtimestamp(0)))
    ON CONFLICT (login) DO UPDATE SET code = excluded.code, name = excluded.name, status = excluded.status,
        source = excluded.source, issystem = excluded.issystem, envid = excluded.envid, profile = excluded.profile,
        accesssubjectcode = excluded.accesssubjectcode, createdby = excluded.createdby, createddate = excluded.createddate,
        modifiedby = excluded.modifiedby, modifieddate = excluded.modifieddate, isdeleted = 0
    WHERE u.code IS NULL;
    v_errorcode := 0;
END $$;

CREATE OR REPLACE FUNCTION telrara_updateuser(v_domain text, v_code text, v_name text, v_createddate timestamp,
    v_createdby text, v_modifieddate timestamp, v_modifiedby text, v_status integer, v_profile text, v_login text,
    v_source integer, OUT v_errorcode integer)
LANGUAGE plpgsql AS $$
BEGIN
    v_errorcode := telrara_p_status((SELECT count(*) FROM telrara_v_user WHERE "Code" = v_code));
    IF v_errorcode = 0 THEN
        UPDATE telrara_user SET name = v_name, status = v_status, profile = v_profile, source = v_source,
            login = coalesce(v_login, login), createdby = coalesce(v_createdby, createdby),
            createddate = coalesce(v_createddate, createddate), modifiedby = v_modifiedby,
            modifieddate = coalesce(v_modifieddate, localtimestamp(0))
        WHERE code = v_code;
        UPDATE telrara_access_subject SET name = v_name, modifiedby = v_modifiedby,
            modifieddate = coalesce(v_modifieddate, localtimestamp(0))
        WHERE code = (SELECT accesssubjectcode FROM telrara_user WHERE code = v_code);
    END IF;
END $$;

CREATE OR REPLACE FUNCTION telrara_deleteuser(v_domain text, v_code text, OUT v_errorcode integer)
LANGUAGE plpgsql AS $$
BEGIN
    v_errorcode := telrara_p_status((SELECT count(*) FROM telrara_v_user WHERE "Code" = v_code));
    IF v_errorcode = 0 THEN UPDATE telrara_user SET isdeleted = 1 WHERE code = v_code; END IF;
END $$;

-- Removes the user with its grants, signatures, stamps and access subject; 1023 while other data
-- (sessions, ACL entries) still refer to its access subject.
CREATE OR REPLACE FUNCTION telrara_purgeuser(v_domain text, v_code text, OUT v_errorcode integer)
LANGUAGE plpgsql AS $$
DECLARE l_as text;
BEGIN
    v_errorcode := telrara_p_status((SELECT count(*) FROM telrara_user WHERE code = v_code));
    IF v_errorcode = 0 THEN
        BEGIN
            DELETE FROM telrara_user WHERE code = v_code RETURNING accesssubjectcode INTO l_as;
            DELETE FROM telrara_access_subject WHERE code = l_as;
        EXCEPTION WHEN foreign_key_violation THEN
            v_errorcode := 1023;
        END;
    END IF;
END $$;

CREATE OR REPLACE FUNCTION telrara_getuserprofile(v_domain text, v_code text, OUT cv_1 refcursor, OUT v_errorcode integer)
LANGUAGE plpgsql AS $$
BEGIN
    v_errorcode := telrara_p_status((SELECT count(*) FROM telrara_v_user WHERE "Code" = v_code));
    IF v_errorcode = 0 THEN
        OPEN cv_1 FOR
        SELECT code AS "Code", firstname AS "FirstName", lastname AS "LastName", email AS "Email", fax AS "Fax",
               phone AS "Phone", birthday AS "Birthday", title AS "Title", position AS "Position", street AS "Street",
               city AS "City", state AS "State", skypeid AS "SkypeId", customuserid AS "CustomUserId",
               supervisor AS "Supervisor", zip AS "Zip", cellphone AS "CellPhone", country AS "Country",
               NULL::text AS "CountryTitle", locale AS "Locale", NULL::text AS "LocaleTitle", language AS "Language",
               NULL::text AS "LanguageTitle", timezone AS "Timezone", NULL::text AS "ZoneTitle", photo AS "Photo"
        FROM telrara_user WHERE code = v_code;
    END IF;
END $$;

CREATE OR REPLACE FUNCTION telrara_getuserpreference(v_domain text, v_code text, OUT cv_1 refcursor, OUT v_errorcode integer)
LANGUAGE plpgsql AS $$
BEGIN
    v_errorcode := telrara_p_status((SELECT count(*) FROM telrara_v_user WHERE "Code" = v_code));
    IF v_errorcode = 0 THEN
        OPEN cv_1 FOR
        SELECT locale AS "Locale", NULL::text AS "LocaleCode", NULL::text AS "LocaleTitle", language AS "Language",
               NULL::text AS "LanguageTitle", timezone AS "Timezone", NULL::text AS "ZoneTitle"
        FROM telrara_user WHERE code = v_code;
    END IF;
END $$;

CREATE OR REPLACE FUNCTION telrara_updateuserprofile(v_domain text, v_code text, v_firstname text, v_lastname text,
    v_email text, v_fax text, v_phone text, v_birthday timestamp, v_title text, v_position text, v_street text,
    v_city text, v_state text, v_country integer, v_locale integer, v_language integer, v_timezone integer,
    v_skypeid text, v_customuserid text, v_supervisor text, v_zip text, v_cellphone text, OUT v_errorcode integer)
LANGUAGE plpgsql AS $$
BEGIN
    UPDATE telrara_user SET firstname = v_firstname, lastname = v_lastname, email = v_email, fax = v_fax,
        phone = v_phone, birthday = v_birthday, title = v_title, position = v_position, street = v_street,
        city = v_city, state = v_state, country = v_country, locale = v_locale, language = v_language,
        timezone = v_timezone, skypeid = v_skypeid, customuserid = v_customuserid, supervisor = v_supervisor,
        zip = v_zip, cellphone = v_cellphone
    WHERE code = v_code AND isdeleted = 0;
    v_errorcode := CASE WHEN FOUND THEN 0 ELSE -1004 END;
END $$;

CREATE OR REPLACE FUNCTION telrara_updateuserphoto(v_domain text, v_code text, v_photo text, OUT v_errorcode integer)
LANGUAGE plpgsql AS $$
BEGIN
    UPDATE telrara_user SET photo = v_photo WHERE code = v_code AND isdeleted = 0;
    v_errorcode := CASE WHEN FOUND THEN 0 ELSE -1004 END;
END $$;

CREATE OR REPLACE FUNCTION telrara_updateuserpreference(v_domain text, v_code text, v_locale integer,
    v_language integer, v_timezone integer, OUT v_errorcode integer)
LANGUAGE plpgsql AS $$
BEGIN
    UPDATE telrara_user SET locale = v_locale, language = v_language, timezone = v_timezone
    WHERE code = v_code AND isdeleted = 0;
    v_errorcode := CASE WHEN FOUND THEN 0 ELSE -1004 END;
END $$;

CREATE OR REPLACE FUNCTION telrara_getuserbylogin(v_domain text, v_login text, OUT cv_1 refcursor, OUT v_errorcode integer)
LANGUAGE plpgsql AS $$
BEGIN
    v_errorcode := telrara_p_status((SELECT count(*) FROM telrara_v_user WHERE lower("Login") = lower(v_login)));
    IF v_errorcode = 0 THEN OPEN cv_1 FOR SELECT * FROM telrara_v_user WHERE lower("Login") = lower(v_login); END IF;
END $$;

CREATE OR REPLACE FUNCTION telrara_getuserbyemail(v_domain text, v_email text, OUT cv_1 refcursor, OUT v_errorcode integer)
LANGUAGE plpgsql AS $$
BEGIN
    v_errorcode := telrara_p_status((SELECT count(*) FROM telrara_v_user WHERE lower("Email") = lower(v_email)));
    IF v_errorcode = 0 THEN OPEN cv_1 FOR SELECT * FROM telrara_v_user WHERE lower("Email") = lower(v_email); END IF;
END $$;

-- The access subjects of a user: its own, those of its groups, of the roles granted to it or to its
-- groups, and of its pools. Columns read by position: code, type (number), name, title.
CREATE OR REPLACE FUNCTION telrara_getuserasbylogin(v_domain text, v_login text, OUT cv_1 refcursor,
    OUT v_errorcode integer, OUT v_useraccesssubjectcode text)
LANGUAGE plpgsql AS $$
DECLARE l_user text;
BEGIN
    v_errorcode := telrara_p_status((SELECT count(*) FROM telrara_v_user WHERE lower("Login") = lower(v_login)));
    IF v_errorcode <> 0 THEN RETURN; END IF;
    SELECT "Code", "AccessSubjectCode" INTO l_user, v_useraccesssubjectcode
    FROM telrara_v_user WHERE lower("Login") = lower(v_login);
    OPEN cv_1 FOR
    SELECT p.accesssubjectcode AS "AccessSubjectCode", p.type::numeric AS "Type", p.code AS "Code",
           coalesce(p.name, '') AS "Name"
    FROM (SELECT 1 AS type, code, name, accesssubjectcode FROM telrara_user WHERE code = l_user
          UNION ALL
          SELECT 2, code, name, accesssubjectcode FROM telrara_group
          WHERE isdeleted = 0 AND code IN (SELECT groupcode FROM telrara_user_group WHERE usercode = l_user)
          UNION ALL
          SELECT 3, code, name, accesssubjectcode FROM telrara_role
          WHERE isdeleted = 0 AND code IN (SELECT rolecode FROM telrara_user_role WHERE usercode = l_user
                UNION SELECT gr.rolecode FROM telrara_group_role gr
                      JOIN telrara_user_group ug ON ug.groupcode = gr.groupcode
                      JOIN telrara_group g ON g.code = gr.groupcode AND g.isdeleted = 0
                      WHERE ug.usercode = l_user)
          UNION ALL
          SELECT 4, code, name, accesssubjectcode FROM telrara_pool
          WHERE code IN (SELECT poolcode FROM telrara_pool_user WHERE usercode = l_user)) p
    WHERE p.accesssubjectcode IS NOT NULL
    ORDER BY p.type, p.code;
END $$;

---------------------------------------------------------------- groups

CREATE OR REPLACE FUNCTION telrara_getgroup(v_domain text, v_code text, OUT cv_1 refcursor, OUT v_errorcode integer)
LANGUAGE plpgsql AS $$
BEGIN
    v_errorcode := telrara_p_status((SELECT count(*) FROM telrara_v_group WHERE "Code" = v_code));
    IF v_errorcode = 0 THEN OPEN cv_1 FOR SELECT * FROM telrara_v_group WHERE "Code" = v_code; END IF;
END $$;

CREATE OR REPLACE FUNCTION telrara_getgroups(v_domain text, OUT cv_1 refcursor, OUT v_errorcode integer)
LANGUAGE plpgsql AS $$
BEGIN
    OPEN cv_1 FOR SELECT * FROM telrara_v_group ORDER BY "Code";
    v_errorcode := 0;
END $$;

CREATE OR REPLACE FUNCTION telrara_searchgroups(v_domain text, v_name text, v_description text, v_first integer,
    v_limit integer, v_direction text, v_order text, OUT cv_1 refcursor, OUT v_totalcount integer, OUT v_errorcode integer)
LANGUAGE plpgsql AS $$
DECLARE l_codes text[];
BEGIN
    SELECT coalesce(array_agg("Code"), '{}') INTO l_codes FROM telrara_v_group
    WHERE (v_name IS NULL OR "Name" ILIKE '%' || v_name || '%')
      AND (v_description IS NULL OR "Description" ILIKE '%' || v_description || '%');
    v_totalcount := cardinality(l_codes);
    cv_1 := telrara_p_page('telrara_v_group', l_codes, v_order, v_direction, v_first, v_limit);
    v_errorcode := 0;
END $$;

CREATE OR REPLACE FUNCTION telrara_creategroup(v_domain text, v_code text, v_name text, v_createddate timestamp,
    v_createdby text, v_modifieddate timestamp, v_modifiedby text, v_description text, v_profile text,
    v_source integer, v_envid text, OUT v_errorcode integer)
LANGUAGE plpgsql AS $$
BEGIN
    IF EXISTS (SELECT 1 FROM telrara_group WHERE code = v_code) THEN v_errorcode := 1004; RETURN; END IF;
    INSERT INTO telrara_group (code, name, description, profile, source, envid, accesssubjectcode,
        createdby, createddate, modifiedby, modifieddate)
    VALUES (v_code, v_name, v_description, v_profile, v_source, v_envid,
        telrara_p_new_as(v_name, 2, v_envid, v_createdby, v_createddate, v_modifiedby, v_modifieddate),
        v_createdby, coalesce(v_createddate, localtimestamp(0)), v_modifiedby, coalesce(v_modifieddate, localtimestamp(0)));
    v_errorcode := 0;
END $$;

CREATE OR REPLACE FUNCTION telrara_updategroup(v_domain text, v_code text, v_name text, v_createddate timestamp,
    v_createdby text, v_modifieddate timestamp, v_modifiedby text, v_description text, v_profile text,
    v_source integer, OUT v_errorcode integer)
LANGUAGE plpgsql AS $$
BEGIN
    v_errorcode := telrara_p_status((SELECT count(*) FROM telrara_v_group WHERE "Code" = v_code));
    IF v_errorcode = 0 THEN
        UPDATE telrara_group SET name = v_name, description = v_description, profile = v_profile, source = v_source,
            createdby = coalesce(v_createdby, createdby), createddate = coalesce(v_createddate, createddate),
            modifiedby = v_modifiedby, modifieddate = coalesce(v_modifieddate, localtimestamp(0))
        WHERE code = v_code;
        UPDATE telrara_access_subject SET name = v_name, modifiedby = v_modifiedby,
            modifieddate = coalesce(v_modifieddate, localtimestamp(0))
        WHERE code = (SELECT accesssubjectcode FROM telrara_group WHERE code = v_code);
    END IF;
END $$;

CREATE OR REPLACE FUNCTION telrara_deletegroup(v_domain text, v_code text, OUT v_errorcode integer)
LANGUAGE plpgsql AS $$
BEGIN
    v_errorcode := telrara_p_status((SELECT count(*) FROM telrara_v_group WHERE "Code" = v_code));
    IF v_errorcode = 0 THEN UPDATE telrara_group SET isdeleted = 1 WHERE code = v_code; END IF;
END $$;

CREATE OR REPLACE FUNCTION telrara_purgegroup(v_domain text, v_code text, OUT v_errorcode integer)
LANGUAGE plpgsql AS $$
DECLARE l_as text;
BEGIN
    v_errorcode := telrara_p_status((SELECT count(*) FROM telrara_group WHERE code = v_code));
    IF v_errorcode = 0 THEN
        BEGIN
            DELETE FROM telrara_group WHERE code = v_code RETURNING accesssubjectcode INTO l_as;
            DELETE FROM telrara_access_subject WHERE code = l_as;
        EXCEPTION WHEN foreign_key_violation THEN
            v_errorcode := 1023;
        END;
    END IF;
END $$;

-- The children of a group, and theirs, down the dependencies.
CREATE OR REPLACE FUNCTION telrara_getgroupdescendants(v_domain text, v_code text, OUT cv_1 refcursor, OUT v_errorcode integer)
LANGUAGE plpgsql AS $$
BEGIN
    v_errorcode := telrara_p_status((SELECT count(*) FROM telrara_v_group WHERE "Code" = v_code));
    IF v_errorcode = 0 THEN
        OPEN cv_1 FOR
        WITH RECURSIVE d (code) AS (
            SELECT childcode FROM telrara_group_dependency WHERE parentcode = v_code
            UNION SELECT gd.childcode FROM telrara_group_dependency gd JOIN d ON gd.parentcode = d.code)
        SELECT * FROM telrara_v_group WHERE "Code" IN (SELECT code FROM d) AND "Code" <> v_code ORDER BY "Code";
    END IF;
END $$;

CREATE OR REPLACE FUNCTION telrara_addgroupdependency(v_domain text, v_sourcegroup text, v_targetgroup text,
    OUT v_errorcode integer)
LANGUAGE plpgsql AS $$
BEGIN
    v_errorcode := telrara_p_status((SELECT count(*) FROM telrara_v_group WHERE "Code" = v_sourcegroup));
    IF v_errorcode = 0 THEN
        v_errorcode := telrara_p_status((SELECT count(*) FROM telrara_v_group WHERE "Code" = v_targetgroup));
        IF v_errorcode <> 0 THEN v_errorcode := v_errorcode + 10000;
        ELSIF EXISTS (SELECT 1 FROM telrara_group_dependency WHERE parentcode = v_sourcegroup AND childcode = v_targetgroup) THEN
            v_errorcode := 1004;
        ELSE
            INSERT INTO telrara_group_dependency (parentcode, childcode) VALUES (v_sourcegroup, v_targetgroup);
        END IF;
    END IF;
END $$;

-- 1004: no such dependency (the adapter's GroupDependencyNotFoundException).
CREATE OR REPLACE FUNCTION telrara_removegroupdependency(v_domain text, v_sourcegroup text, v_targetgroup text,
    OUT v_errorcode integer)
LANGUAGE plpgsql AS $$
BEGIN
    v_errorcode := telrara_p_status((SELECT count(*) FROM telrara_v_group WHERE "Code" = v_sourcegroup));
    IF v_errorcode = 0 THEN
        v_errorcode := telrara_p_status((SELECT count(*) FROM telrara_v_group WHERE "Code" = v_targetgroup));
        IF v_errorcode <> 0 THEN v_errorcode := v_errorcode + 10000;
        ELSE
            DELETE FROM telrara_group_dependency WHERE parentcode = v_sourcegroup AND childcode = v_targetgroup;
            IF NOT FOUND THEN v_errorcode := 1004; END IF;
        END IF;
    END IF;
END $$;

---------------------------------------------------------------- roles

CREATE OR REPLACE FUNCTION telrara_getrole(v_domain text, v_code text, OUT cv_1 refcursor, OUT v_errorcode integer)
LANGUAGE plpgsql AS $$
BEGIN
    v_errorcode := telrara_p_status((SELECT count(*) FROM telrara_v_role WHERE "Code" = v_code));
    IF v_errorcode = 0 THEN OPEN cv_1 FOR SELECT * FROM telrara_v_role WHERE "Code" = v_code; END IF;
END $$;

CREATE OR REPLACE FUNCTION telrara_getallroles(OUT cv_1 refcursor, OUT v_errorcode integer)
LANGUAGE plpgsql AS $$
BEGIN
    OPEN cv_1 FOR SELECT * FROM telrara_v_role ORDER BY "Code";
    v_errorcode := 0;
END $$;

CREATE OR REPLACE FUNCTION telrara_getroles(v_domain text, OUT cv_1 refcursor, OUT v_errorcode integer)
LANGUAGE sql AS $$ SELECT * FROM telrara_getallroles() $$;

CREATE OR REPLACE FUNCTION telrara_searchroles(v_domain text, v_name text, v_environment text, v_first integer,
    v_limit integer, v_direction text, v_order text, OUT cv_1 refcursor, OUT v_totalcount integer, OUT v_errorcode integer)
LANGUAGE plpgsql AS $$
DECLARE l_codes text[];
BEGIN
    SELECT coalesce(array_agg("Code"), '{}') INTO l_codes FROM telrara_v_role
    WHERE (v_name IS NULL OR "Name" ILIKE '%' || v_name || '%')
      AND (v_environment IS NULL OR "ENVID" = v_environment);
    v_totalcount := cardinality(l_codes);
    cv_1 := telrara_p_page('telrara_v_role', l_codes, v_order, v_direction, v_first, v_limit);
    v_errorcode := 0;
END $$;

CREATE OR REPLACE FUNCTION telrara_createrole(v_domain text, v_code text, v_name text, v_createddate timestamp,
    v_createdby text, v_modifieddate timestamp, v_modifiedby text, v_description text, v_profile text,
    v_localcode text, v_envid text, v_isdeleted integer, OUT v_errorcode integer)
LANGUAGE plpgsql AS $$
BEGIN
    IF EXISTS (SELECT 1 FROM telrara_role WHERE code = v_code) THEN v_errorcode := 1004; RETURN; END IF;
    INSERT INTO telrara_role (code, name, description, profile, localcode, envid, isdeleted, accesssubjectcode,
        createdby, createddate, modifiedby, modifieddate)
    VALUES (v_code, v_name, v_description, v_profile, v_localcode, v_envid, coalesce(v_isdeleted, 0),
        telrara_p_new_as(v_name, 3, v_envid, v_createdby, v_createddate, v_modifiedby, v_modifieddate),
        v_createdby, coalesce(v_createddate, localtimestamp(0)), v_modifiedby, coalesce(v_modifieddate, localtimestamp(0)));
    v_errorcode := 0;
END $$;

CREATE OR REPLACE FUNCTION telrara_updaterole(v_domain text, v_code text, v_name text, v_createddate timestamp,
    v_createdby text, v_modifieddate timestamp, v_modifiedby text, v_description text, v_profile text,
    OUT v_errorcode integer)
LANGUAGE plpgsql AS $$
BEGIN
    v_errorcode := telrara_p_status((SELECT count(*) FROM telrara_v_role WHERE "Code" = v_code));
    IF v_errorcode = 0 THEN
        UPDATE telrara_role SET name = v_name, description = v_description, profile = v_profile,
            createdby = coalesce(v_createdby, createdby), createddate = coalesce(v_createddate, createddate),
            modifiedby = v_modifiedby, modifieddate = coalesce(v_modifieddate, localtimestamp(0))
        WHERE code = v_code;
        UPDATE telrara_access_subject SET name = v_name, modifiedby = v_modifiedby,
            modifieddate = coalesce(v_modifieddate, localtimestamp(0))
        WHERE code = (SELECT accesssubjectcode FROM telrara_role WHERE code = v_code);
    END IF;
END $$;

CREATE OR REPLACE FUNCTION telrara_deleterole(v_domain text, v_code text, OUT v_errorcode integer)
LANGUAGE plpgsql AS $$
BEGIN
    v_errorcode := telrara_p_status((SELECT count(*) FROM telrara_v_role WHERE "Code" = v_code));
    IF v_errorcode = 0 THEN UPDATE telrara_role SET isdeleted = 1 WHERE code = v_code; END IF;
END $$;

CREATE OR REPLACE FUNCTION telrara_purgerole(v_domain text, v_code text, OUT v_errorcode integer)
LANGUAGE plpgsql AS $$
DECLARE l_as text;
BEGIN
    v_errorcode := telrara_p_status((SELECT count(*) FROM telrara_role WHERE code = v_code));
    IF v_errorcode = 0 THEN
        BEGIN
            DELETE FROM telrara_role WHERE code = v_code RETURNING accesssubjectcode INTO l_as;
            DELETE FROM telrara_access_subject WHERE code = l_as;
        EXCEPTION WHEN foreign_key_violation THEN
            v_errorcode := 1023;
        END;
    END IF;
END $$;

---------------------------------------------------------------- grants
-- The first code checked is the one the adapter maps to 1020/1021, the second to 11020/11021.
-- Granting twice or revoking what was not granted is no error.

CREATE OR REPLACE FUNCTION telrara_grantgrouptouser(v_domain text, v_user text, v_group text, OUT v_errorcode integer)
LANGUAGE plpgsql AS $$
BEGIN
    v_errorcode := telrara_p_status((SELECT count(*) FROM telrara_v_group WHERE "Code" = v_group));
    IF v_errorcode = 0 THEN
        v_errorcode := telrara_p_status((SELECT count(*) FROM telrara_v_user WHERE "Code" = v_user));
        IF v_errorcode <> 0 THEN v_errorcode := v_errorcode + 10000; RETURN; END IF;
        INSERT INTO telrara_user_group (usercode, groupcode) VALUES (v_user, v_group) ON CONFLICT DO NOTHING;
    END IF;
END $$;

CREATE OR REPLACE FUNCTION telrara_revokegroupfromuser(v_domain text, v_user text, v_group text, OUT v_errorcode integer)
LANGUAGE plpgsql AS $$
BEGIN
    v_errorcode := telrara_p_status((SELECT count(*) FROM telrara_v_group WHERE "Code" = v_group));
    IF v_errorcode = 0 THEN
        v_errorcode := telrara_p_status((SELECT count(*) FROM telrara_v_user WHERE "Code" = v_user));
        IF v_errorcode <> 0 THEN v_errorcode := v_errorcode + 10000; RETURN; END IF;
        DELETE FROM telrara_user_group WHERE usercode = v_user AND groupcode = v_group;
    END IF;
END $$;

CREATE OR REPLACE FUNCTION telrara_grantroletouser(v_domain text, v_user text, v_role text, OUT v_errorcode integer)
LANGUAGE plpgsql AS $$
BEGIN
    v_errorcode := telrara_p_status((SELECT count(*) FROM telrara_v_role WHERE "Code" = v_role));
    IF v_errorcode = 0 THEN
        v_errorcode := telrara_p_status((SELECT count(*) FROM telrara_v_user WHERE "Code" = v_user));
        IF v_errorcode <> 0 THEN v_errorcode := v_errorcode + 10000; RETURN; END IF;
        INSERT INTO telrara_user_role (usercode, rolecode) VALUES (v_user, v_role) ON CONFLICT DO NOTHING;
    END IF;
END $$;

CREATE OR REPLACE FUNCTION telrara_revokerolefromuser(v_domain text, v_user text, v_role text, OUT v_errorcode integer)
LANGUAGE plpgsql AS $$
BEGIN
    v_errorcode := telrara_p_status((SELECT count(*) FROM telrara_v_role WHERE "Code" = v_role));
    IF v_errorcode = 0 THEN
        v_errorcode := telrara_p_status((SELECT count(*) FROM telrara_v_user WHERE "Code" = v_user));
        IF v_errorcode <> 0 THEN v_errorcode := v_errorcode + 10000; RETURN; END IF;
        DELETE FROM telrara_user_role WHERE usercode = v_user AND rolecode = v_role;
    END IF;
END $$;

CREATE OR REPLACE FUNCTION telrara_grantroletogroup(v_domain text, v_group text, v_role text, OUT v_errorcode integer)
LANGUAGE plpgsql AS $$
BEGIN
    v_errorcode := telrara_p_status((SELECT count(*) FROM telrara_v_role WHERE "Code" = v_role));
    IF v_errorcode = 0 THEN
        v_errorcode := telrara_p_status((SELECT count(*) FROM telrara_v_group WHERE "Code" = v_group));
        IF v_errorcode <> 0 THEN v_errorcode := v_errorcode + 10000; RETURN; END IF;
        INSERT INTO telrara_group_role (groupcode, rolecode) VALUES (v_group, v_role) ON CONFLICT DO NOTHING;
    END IF;
END $$;

CREATE OR REPLACE FUNCTION telrara_revokerolefromgroup(v_domain text, v_group text, v_role text, OUT v_errorcode integer)
LANGUAGE plpgsql AS $$
BEGIN
    v_errorcode := telrara_p_status((SELECT count(*) FROM telrara_v_role WHERE "Code" = v_role));
    IF v_errorcode = 0 THEN
        v_errorcode := telrara_p_status((SELECT count(*) FROM telrara_v_group WHERE "Code" = v_group));
        IF v_errorcode <> 0 THEN v_errorcode := v_errorcode + 10000; RETURN; END IF;
        DELETE FROM telrara_group_role WHERE groupcode = v_group AND rolecode = v_role;
    END IF;
END $$;

-- Roles granted to the user itself.
CREATE OR REPLACE FUNCTION telrara_getalluserroles(v_code text, OUT cv_1 refcursor, OUT v_errorcode integer)
LANGUAGE plpgsql AS $$
BEGIN
    v_errorcode := telrara_p_status((SELECT count(*) FROM telrara_v_user WHERE "Code" = v_code));
    IF v_errorcode = 0 THEN
        OPEN cv_1 FOR SELECT * FROM telrara_v_role
        WHERE "Code" IN (SELECT rolecode FROM telrara_user_role WHERE usercode = v_code) ORDER BY "Code";
    END IF;
END $$;

CREATE OR REPLACE FUNCTION telrara_getuserroles(v_domain text, v_code text, OUT cv_1 refcursor, OUT v_errorcode integer)
LANGUAGE sql AS $$ SELECT * FROM telrara_getalluserroles(v_code) $$;

CREATE OR REPLACE FUNCTION telrara_getallgrouproles(v_code text, OUT cv_1 refcursor, OUT v_errorcode integer)
LANGUAGE plpgsql AS $$
BEGIN
    v_errorcode := telrara_p_status((SELECT count(*) FROM telrara_v_group WHERE "Code" = v_code));
    IF v_errorcode = 0 THEN
        OPEN cv_1 FOR SELECT * FROM telrara_v_role
        WHERE "Code" IN (SELECT rolecode FROM telrara_group_role WHERE groupcode = v_code) ORDER BY "Code";
    END IF;
END $$;

CREATE OR REPLACE FUNCTION telrara_getgrouproles(v_domain text, v_code text, OUT cv_1 refcursor, OUT v_errorcode integer)
LANGUAGE sql AS $$ SELECT * FROM telrara_getallgrouproles(v_code) $$;

CREATE OR REPLACE FUNCTION telrara_getusergroups(v_domain text, v_code text, OUT cv_1 refcursor, OUT v_errorcode integer)
LANGUAGE plpgsql AS $$
BEGIN
    v_errorcode := telrara_p_status((SELECT count(*) FROM telrara_v_user WHERE "Code" = v_code));
    IF v_errorcode = 0 THEN
        OPEN cv_1 FOR SELECT * FROM telrara_v_group
        WHERE "Code" IN (SELECT groupcode FROM telrara_user_group WHERE usercode = v_code) ORDER BY "Code";
    END IF;
END $$;

CREATE OR REPLACE FUNCTION telrara_getgroupusers(v_domain text, v_code text, OUT cv_1 refcursor, OUT v_errorcode integer)
LANGUAGE plpgsql AS $$
BEGIN
    v_errorcode := telrara_p_status((SELECT count(*) FROM telrara_v_group WHERE "Code" = v_code));
    IF v_errorcode = 0 THEN
        OPEN cv_1 FOR SELECT * FROM telrara_v_user
        WHERE "Code" IN (SELECT usercode FROM telrara_user_group WHERE groupcode = v_code) ORDER BY "Code";
    END IF;
END $$;

CREATE OR REPLACE FUNCTION telrara_getrolegroups(v_domain text, v_code text, OUT cv_1 refcursor, OUT v_errorcode integer)
LANGUAGE plpgsql AS $$
BEGIN
    v_errorcode := telrara_p_status((SELECT count(*) FROM telrara_v_role WHERE "Code" = v_code));
    IF v_errorcode = 0 THEN
        OPEN cv_1 FOR SELECT * FROM telrara_v_group
        WHERE "Code" IN (SELECT groupcode FROM telrara_group_role WHERE rolecode = v_code) ORDER BY "Code";
    END IF;
END $$;

CREATE OR REPLACE FUNCTION telrara_getroleusers(v_domain text, v_code text, OUT cv_1 refcursor, OUT v_errorcode integer)
LANGUAGE plpgsql AS $$
BEGIN
    v_errorcode := telrara_p_status((SELECT count(*) FROM telrara_v_role WHERE "Code" = v_code));
    IF v_errorcode = 0 THEN
        OPEN cv_1 FOR SELECT * FROM telrara_v_user
        WHERE "Code" IN (SELECT usercode FROM telrara_user_role WHERE rolecode = v_code) ORDER BY "Code";
    END IF;
END $$;

---------------------------------------------------------------- access subjects and pools

CREATE OR REPLACE FUNCTION telrara_getasubjects(v_domain text, OUT cv_1 refcursor, OUT v_errorcode integer)
LANGUAGE plpgsql AS $$
BEGIN
    OPEN cv_1 FOR
    SELECT code AS "Code", name AS "Name", type AS "Type", createdby AS "CreatedBy", createddate AS "CreatedDate",
           modifiedby AS "ModifiedBy", modifieddate AS "ModifiedDate"
    FROM telrara_access_subject ORDER BY code;
    v_errorcode := 0;
END $$;

-- The adapter binds the cursor as the return value and the status as an output here.
CREATE OR REPLACE FUNCTION telrara_getpools(v_domain text, OUT cv_1 refcursor, OUT v_errorcode integer)
LANGUAGE plpgsql AS $$
BEGIN
    OPEN cv_1 FOR SELECT code AS "Code", name AS "Name", accesssubjectcode AS "AccessSubject" FROM telrara_pool ORDER BY code;
    v_errorcode := 0;
END $$;

---------------------------------------------------------------- user signatures

CREATE OR REPLACE FUNCTION telrara_getusersignatures(v_domain text, v_usercode text, OUT cv_1 refcursor, OUT v_errorcode integer)
LANGUAGE plpgsql AS $$
BEGIN
    v_errorcode := telrara_p_status((SELECT count(*) FROM telrara_v_user WHERE "Code" = v_usercode));
    IF v_errorcode = 0 THEN
        OPEN cv_1 FOR SELECT code AS "Code", usercode AS "UserCode", name AS "Name", body AS "Body"
        FROM telrara_user_signature WHERE usercode = v_usercode ORDER BY code;
    END IF;
END $$;

CREATE OR REPLACE FUNCTION telrara_getusersignature(v_domain text, v_usercode text, v_code text,
    OUT cv_1 refcursor, OUT v_errorcode integer)
LANGUAGE plpgsql AS $$
BEGIN
    v_errorcode := telrara_p_status((SELECT count(*) FROM telrara_user_signature WHERE usercode = v_usercode AND code = v_code));
    IF v_errorcode = 0 THEN
        OPEN cv_1 FOR SELECT code AS "Code", usercode AS "UserCode", name AS "Name", body AS "Body"
        FROM telrara_user_signature WHERE usercode = v_usercode AND code = v_code;
    END IF;
END $$;

CREATE OR REPLACE FUNCTION telrara_createusersignature(v_domain text, v_usercode text, v_code text, v_name text,
    v_body text, OUT v_errorcode integer)
LANGUAGE plpgsql AS $$
BEGIN
    v_errorcode := telrara_p_status((SELECT count(*) FROM telrara_v_user WHERE "Code" = v_usercode));
    IF v_errorcode = 0 THEN
        IF EXISTS (SELECT 1 FROM telrara_user_signature WHERE usercode = v_usercode AND code = v_code) THEN
            v_errorcode := 1004; RETURN;
        END IF;
        INSERT INTO telrara_user_signature (usercode, code, name, body) VALUES (v_usercode, v_code, v_name, v_body);
    END IF;
END $$;

CREATE OR REPLACE FUNCTION telrara_updateusersignature(v_domain text, v_usercode text, v_code text, v_name text,
    v_body text, OUT v_errorcode integer)
LANGUAGE plpgsql AS $$
BEGIN
    UPDATE telrara_user_signature SET name = v_name, body = v_body WHERE usercode = v_usercode AND code = v_code;
    v_errorcode := CASE WHEN FOUND THEN 0 ELSE 1020 END;
END $$;

CREATE OR REPLACE FUNCTION telrara_deleteusersignature(v_domain text, v_usercode text, v_code text, OUT v_errorcode integer)
LANGUAGE plpgsql AS $$
BEGIN
    DELETE FROM telrara_user_signature WHERE usercode = v_usercode AND code = v_code;
    v_errorcode := CASE WHEN FOUND THEN 0 ELSE 1020 END;
END $$;

---------------------------------------------------------------- user stamps

CREATE OR REPLACE FUNCTION telrara_getuserstamps(v_domain text, v_usercode text, OUT cv_1 refcursor, OUT v_errorcode integer)
LANGUAGE plpgsql AS $$
BEGIN
    v_errorcode := telrara_p_status((SELECT count(*) FROM telrara_v_user WHERE "Code" = v_usercode));
    IF v_errorcode = 0 THEN
        OPEN cv_1 FOR SELECT code AS "Code", usercode AS "UserCode", name AS "Name", uri AS "Uri"
        FROM telrara_user_stamp WHERE usercode = v_usercode ORDER BY code;
    END IF;
END $$;

CREATE OR REPLACE FUNCTION telrara_getuserstamp(v_domain text, v_usercode text, v_code text,
    OUT cv_1 refcursor, OUT v_errorcode integer)
LANGUAGE plpgsql AS $$
BEGIN
    v_errorcode := telrara_p_status((SELECT count(*) FROM telrara_user_stamp WHERE usercode = v_usercode AND code = v_code));
    IF v_errorcode = 0 THEN
        OPEN cv_1 FOR SELECT code AS "Code", usercode AS "UserCode", name AS "Name", uri AS "Uri"
        FROM telrara_user_stamp WHERE usercode = v_usercode AND code = v_code;
    END IF;
END $$;

CREATE OR REPLACE FUNCTION telrara_createuserstamp(v_domain text, v_usercode text, v_code text, v_name text,
    v_uri text, OUT v_errorcode integer)
LANGUAGE plpgsql AS $$
BEGIN
    v_errorcode := telrara_p_status((SELECT count(*) FROM telrara_v_user WHERE "Code" = v_usercode));
    IF v_errorcode = 0 THEN
        IF EXISTS (SELECT 1 FROM telrara_user_stamp WHERE usercode = v_usercode AND code = v_code) THEN
            v_errorcode := 1004; RETURN;
        END IF;
        INSERT INTO telrara_user_stamp (usercode, code, name, uri) VALUES (v_usercode, v_code, v_name, v_uri);
    END IF;
END $$;

CREATE OR REPLACE FUNCTION telrara_updateuserstamp(v_domain text, v_usercode text, v_code text, v_name text,
    v_uri text, OUT v_errorcode integer)
LANGUAGE plpgsql AS $$
BEGIN
    UPDATE telrara_user_stamp SET name = v_name, uri = v_uri WHERE usercode = v_usercode AND code = v_code;
    v_errorcode := CASE WHEN FOUND THEN 0 ELSE 1020 END;
END $$;

CREATE OR REPLACE FUNCTION telrara_deleteuserstamp(v_domain text, v_usercode text, v_code text, OUT v_errorcode integer)
LANGUAGE plpgsql AS $$
BEGIN
    DELETE FROM telrara_user_stamp WHERE usercode = v_usercode AND code = v_code;
    v_errorcode := CASE WHEN FOUND THEN 0 ELSE 1020 END;
END $$;

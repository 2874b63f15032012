-- Principal data of the Security services: access subjects, users, groups, roles, their grants,
-- group dependencies, pools, user signatures and stamps.
-- Codes are compared as given; logins and e-mails case-insensitively (as the Oracle sessions of the
-- adapters do). Principals are marked deleted by the Delete* calls and removed by the Purge* calls.

-- Every user, group, role and pool has one (type: 1 user, 2 group, 3 role, 4 pool).
CREATE TABLE IF NOT EXISTS telrara_access_subject (
    id           serial PRIMARY KEY,
    code         text NOT NULL UNIQUE,
    name         text,
    type         integer NOT NULL,
    localcode    text,
    envid        text,
    createdby    text,
    createddate  timestamp,
    modifiedby   text,
    modifieddate timestamp
);

-- code is NULL only while a row holds a login created by the authentication adapter ahead of
-- TELRARA_CREATEUSER, which then takes the row over.
CREATE TABLE IF NOT EXISTS telrara_user (
    id                serial PRIMARY KEY,
    code              text UNIQUE,
    login             text UNIQUE,
    name              text,
    status            integer,            -- as the Oracle adapter sends it: 0 disabled, 1 active
    source            integer,
    issystem          integer NOT NULL DEFAULT 0,
    isdeleted         integer NOT NULL DEFAULT 0,
    envid             text,
    profile           text,
    accesssubjectcode text REFERENCES telrara_access_subject (code),
    password_hash     text,
    logintype         integer,
    firstname         text,
    lastname          text,
    email             text,
    fax               text,
    phone             text,
    cellphone         text,
    birthday          timestamp,
    title             text,
    position          text,
    street            text,
    city              text,
    state             text,
    zip               text,
    country           integer,
    skypeid           text,
    customuserid      text,
    supervisor        text,
    photo             text,
    locale            integer,
    language          integer,
    timezone          integer,
    createdby         text,
    createddate       timestamp,
    modifiedby        text,
    modifieddate      timestamp
);

CREATE TABLE IF NOT EXISTS telrara_group (
    id                serial PRIMARY KEY,
    code              text NOT NULL UNIQUE,
    name              text,
    description       text,
    profile           text,
    source            integer,
    envid             text,
    isdeleted         integer NOT NULL DEFAULT 0,
    accesssubjectcode text REFERENCES telrara_access_subject (code),
    createdby         text,
    createddate       timestamp,
    modifiedby        text,
    modifieddate      timestamp
);

CREATE TABLE IF NOT EXISTS telrara_role (
    id                serial PRIMARY KEY,
    code              text NOT NULL UNIQUE,
    name              text,
    description       text,
    profile           text,
    localcode         text,
    envid             text,
    isdeleted         integer NOT NULL DEFAULT 0,
    accesssubjectcode text REFERENCES telrara_access_subject (code),
    createdby         text,
    createddate       timestamp,
    modifiedby        text,
    modifieddate      timestamp
);

CREATE TABLE IF NOT EXISTS telrara_user_group (
    usercode  text REFERENCES telrara_user (code) ON DELETE CASCADE ON UPDATE CASCADE,
    groupcode text REFERENCES telrara_group (code) ON DELETE CASCADE ON UPDATE CASCADE,
    PRIMARY KEY (usercode, groupcode)
);

CREATE TABLE IF NOT EXISTS telrara_user_role (
    usercode text REFERENCES telrara_user (code) ON DELETE CASCADE ON UPDATE CASCADE,
    rolecode text REFERENCES telrara_role (code) ON DELETE CASCADE ON UPDATE CASCADE,
    PRIMARY KEY (usercode, rolecode)
);

CREATE TABLE IF NOT EXISTS telrara_group_role (
    groupcode text REFERENCES telrara_group (code) ON DELETE CASCADE ON UPDATE CASCADE,
    rolecode  text REFERENCES telrara_role (code) ON DELETE CASCADE ON UPDATE CASCADE,
    PRIMARY KEY (groupcode, rolecode)
);

-- TELRARA_ADDGROUPDEPENDENCY(source, target): target becomes a child of source.
CREATE TABLE IF NOT EXISTS telrara_group_dependency (
    parentcode text REFERENCES telrara_group (code) ON DELETE CASCADE ON UPDATE CASCADE,
    childcode  text REFERENCES telrara_group (code) ON DELETE CASCADE ON UPDATE CASCADE,
    PRIMARY KEY (parentcode, childcode)
);

CREATE TABLE IF NOT EXISTS telrara_pool (
    code              text PRIMARY KEY,
    name              text,
    accesssubjectcode text REFERENCES telrara_access_subject (code)
);

-- The pools a user works in: their access subjects come with the user's at sign-in.
CREATE TABLE IF NOT EXISTS telrara_pool_user (
    poolcode text REFERENCES telrara_pool (code) ON DELETE CASCADE ON UPDATE CASCADE,
    usercode text REFERENCES telrara_user (code) ON DELETE CASCADE ON UPDATE CASCADE,
    PRIMARY KEY (poolcode, usercode)
);

CREATE TABLE IF NOT EXISTS telrara_user_signature (
    usercode text REFERENCES telrara_user (code) ON DELETE CASCADE ON UPDATE CASCADE,
    code     text,
    name     text,
    body     text,
    PRIMARY KEY (usercode, code)
);

CREATE TABLE IF NOT EXISTS telrara_user_stamp (
    usercode text REFERENCES telrara_user (code) ON DELETE CASCADE ON UPDATE CASCADE,
    code     text,
    name     text,
    uri      text,
    PRIMARY KEY (usercode, code)
);

-- Authentication: one function per procedure that the Oracle authentication adapter of TELRARA.Security calls
-- (TELRARA.Security.Adapters.Oracle.Authentication), over telrara_user of 01_principal.sql.
-- The adapter sends the password as its hash (the framework's CryptHelper.Md5); password_hash keeps it.
-- A login created here before TELRARA_CREATEUSER has no code yet; TELRARA_CREATEUSER takes the row over.
-- Logins are compared case-insensitively; the domain parameter is accepted but not used.
-- A row's login type, when set, must be the one asked for.
-- Status codes in v_ErrorCode: 0 success, 1004 already exists, 1020 not found, 1021 ambiguous.

-- 1 in v_IsAuthenticated when the login exists, is not deleted, is active (status 1) and has the password.
CREATE OR REPLACE FUNCTION TELRARA_ISAUTHENTICATED(v_Domain text, v_Login text, v_PasswordHash text,
    v_LoginType integer, OUT v_IsAuthenticated integer, OUT v_ErrorCode integer)
LANGUAGE plpgsql AS $$
BEGIN
    v_IsAuthenticated := 0;
    v_ErrorCode := telrara_p_status((SELECT count(*) FROM telrara_user
        WHERE lower(login) = lower(v_Login) AND isdeleted = 0 AND coalesce(logintype, v_LoginType) = v_LoginType));
    IF v_ErrorCode <> 0 THEN RETURN; END IF;
    SELECT CASE WHEN password_hash = v_PasswordHash AND coalesce(status, 1) = 1 THEN 1 ELSE 0 END
      INTO v_IsAuthenticated
      FROM telrara_user
     WHERE lower(login) = lower(v_Login) AND isdeleted = 0 AND coalesce(logintype, v_LoginType) = v_LoginType;
END $$;

-- 1004 when a user of that login exists; a login row left without its user by an earlier attempt is replaced.
CREATE OR REPLACE FUNCTION TELRARA_CREATEAUTHUSER(v_Domain text, v_Login text, v_PasswordHash text, v_Email text,
    v_LoginType integer, v_Status integer, OUT v_ErrorCode integer)
LANGUAGE plpgsql AS $$
BEGIN
    IF EXISTS (SELECT 1 FROM telrara_user WHERE lower(login) = lower(v_Login) AND code IS NOT NULL) THEN
        v_ErrorCode := 1004;
        RETURN;
    END IF;
    DELETE FROM telrara_user WHERE lower(login) = lower(v_Login) AND code IS NULL;
    INSERT INTO telrara_user (login, password_hash, email, logintype, status)
    VALUES (v_Login, v_PasswordHash, v_Email, v_LoginType, v_Status);
    v_ErrorCode := 0;
END $$;

-- Renames the login (v_NewLogin, when given) and sets its login type and status; 1004 when the new login
-- belongs to another user.
CREATE OR REPLACE FUNCTION TELRARA_UPDATEAUTHUSER(v_Domain text, v_Login text, v_NewLogin text, v_LoginType integer,
    v_Status integer, OUT v_ErrorCode integer)
LANGUAGE plpgsql AS $$
BEGIN
    v_ErrorCode := telrara_p_status((SELECT count(*) FROM telrara_user
        WHERE lower(login) = lower(v_Login) AND isdeleted = 0));
    IF v_ErrorCode <> 0 THEN RETURN; END IF;
    IF v_NewLogin IS NOT NULL AND lower(v_NewLogin) <> lower(v_Login)
       AND EXISTS (SELECT 1 FROM telrara_user WHERE lower(login) = lower(v_NewLogin)) THEN
        v_ErrorCode := 1004;
        RETURN;
    END IF;
    UPDATE telrara_user
       SET login = coalesce(v_NewLogin, login), logintype = v_LoginType, status = coalesce(v_Status, status)
     WHERE lower(login) = lower(v_Login) AND isdeleted = 0;
END $$;

-- Removes the credentials of the login: the password of a user, or the whole row of a login without user.
CREATE OR REPLACE FUNCTION TELRARA_DELETEAUTHUSER(v_Domain text, v_Login text, v_LoginType integer,
    OUT v_ErrorCode integer)
LANGUAGE plpgsql AS $$
BEGIN
    v_ErrorCode := telrara_p_status((SELECT count(*) FROM telrara_user
        WHERE lower(login) = lower(v_Login) AND isdeleted = 0 AND coalesce(logintype, v_LoginType) = v_LoginType));
    IF v_ErrorCode <> 0 THEN RETURN; END IF;
    DELETE FROM telrara_user
     WHERE lower(login) = lower(v_Login) AND isdeleted = 0 AND code IS NULL;
    UPDATE telrara_user SET password_hash = NULL
     WHERE lower(login) = lower(v_Login) AND isdeleted = 0 AND coalesce(logintype, v_LoginType) = v_LoginType;
END $$;

-- 1 in v_IsChanged when the password was set: the old one matched, or v_IgnoreOldPassword is 1.
CREATE OR REPLACE FUNCTION TELRARA_CHANGEPASSWORD(v_Domain text, v_Login text, v_OldPasswordHash text,
    v_NewPasswordHash text, v_LoginType integer, v_IgnoreOldPassword integer,
    OUT v_IsChanged integer, OUT v_ErrorCode integer)
LANGUAGE plpgsql AS $$
BEGIN
    v_IsChanged := 0;
    v_ErrorCode := telrara_p_status((SELECT count(*) FROM telrara_user
        WHERE lower(login) = lower(v_Login) AND isdeleted = 0 AND coalesce(logintype, v_LoginType) = v_LoginType));
    IF v_ErrorCode <> 0 THEN RETURN; END IF;
    UPDATE telrara_user SET password_hash = v_NewPasswordHash
     WHERE lower(login) = lower(v_Login) AND isdeleted = 0 AND coalesce(logintype, v_LoginType) = v_LoginType
       AND (v_IgnoreOldPassword = 1 OR password_hash = v_OldPasswordHash);
    IF FOUND THEN v_IsChanged := 1; END IF;
END $$;

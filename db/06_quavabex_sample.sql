-- The tables of the QUAVABEX sample configuration (config/rules): the entities of its DAL model
-- (config/rules/Model/DALModel.xml) and a few rows the sample rules read.

-- Entity Customer.
CREATE TABLE qv_customer (
    id      integer PRIMARY KEY,
    name    text NOT NULL,
    country text,
    credit  numeric NOT NULL DEFAULT 0
);

CREATE SEQUENCE qv_customer_seq START 1000;

-- Entity DiscountRule: the reference table of the decision rule DiscountByTable. Each row is a condition
-- (SQL, of the kind in condition_type: 1 non-query, 2 scalar predicate) and the discount it gives
-- (of the kind in discount_type: 0 constant, 1 non-query, 2 scalar SQL), tried in the order of sort.
CREATE TABLE qv_discount_rule (
    id             integer PRIMARY KEY,
    condition      text NOT NULL,
    condition_type integer NOT NULL,
    discount       text,
    discount_type  integer NOT NULL,
    sort           integer NOT NULL
);

INSERT INTO qv_customer (id, name, country, credit) VALUES
    (1, 'Alpha', 'ES', 100),
    (2, 'Beta', 'ES', 200),
    (3, 'Gamma', 'FR', 300),
    (4, 'Delta', 'ES', 400),
    (5, 'Epsilon', 'DE', 500);

INSERT INTO qv_discount_rule (id, condition, condition_type, discount, discount_type, sort) VALUES
    (1, 'SELECT CASE WHEN :amount >= 1000 THEN 1 ELSE 0 END', 2, '15', 0, 1),
    (2, 'SELECT CASE WHEN :amount >= 100 THEN 1 ELSE 0 END AS result /* INTO :Result */', 1, 'SELECT ''5''', 2, 2),
    (3, 'SELECT 1', 2, '0', 0, 3);

-- Schema and stored procedures of the capture API (MariaDB). Loading it again is harmless: tables
-- and seed rows are kept, procedures and the view are replaced.
-- Flags are INT, not TINYINT(1): MySql.Data reads TINYINT(1) as a boolean ("True"), while the
-- contexts compare flags to "1".

CREATE TABLE IF NOT EXISTS sucursales (
    id_sucursales INT AUTO_INCREMENT PRIMARY KEY,
    nombre_sucursal VARCHAR(100) NOT NULL,
    id_aplicacion INT NOT NULL
);

CREATE TABLE IF NOT EXISTS puestos (
    id_puesto INT AUTO_INCREMENT PRIMARY KEY,
    puesto VARCHAR(100) NOT NULL,
    id_aplicacion INT NOT NULL,
    activo INT NOT NULL DEFAULT 1
);

CREATE TABLE IF NOT EXISTS roles (
    id_rol INT AUTO_INCREMENT PRIMARY KEY,
    rol VARCHAR(100) NOT NULL,
    id_aplicacion INT NOT NULL,
    activo INT NOT NULL DEFAULT 1
);

CREATE TABLE IF NOT EXISTS vistas (
    id_vista INT PRIMARY KEY,
    nombre_vista VARCHAR(100) NOT NULL,
    id_aplicacion INT NOT NULL
);

CREATE TABLE IF NOT EXISTS rol_vistas (
    id_rol INT NOT NULL,
    id_vista INT NOT NULL,
    PRIMARY KEY (id_rol, id_vista)
);

CREATE TABLE IF NOT EXISTS usuarios (
    id_usuario INT AUTO_INCREMENT PRIMARY KEY,
    usuario VARCHAR(50) NOT NULL,
    clave VARCHAR(255) NOT NULL,
    nombre VARCHAR(100),
    apellido_paterno VARCHAR(100),
    apellido_materno VARCHAR(100),
    correo_electronico VARCHAR(150),
    id_puesto INT NOT NULL,
    id_rol INT NOT NULL,
    id_sucursales INT NOT NULL,
    id_aplicacion INT NOT NULL,
    activo INT NOT NULL DEFAULT 1,
    intentos INT NOT NULL DEFAULT 0,
    bloqueado INT NOT NULL DEFAULT 0,
    UNIQUE KEY (usuario, id_aplicacion)
);

CREATE TABLE IF NOT EXISTS estatus (
    id_estatus INT PRIMARY KEY,
    nombre VARCHAR(100) NOT NULL
);

CREATE TABLE IF NOT EXISTS preguntas (
    id_preguntas INT PRIMARY KEY,
    pregunta VARCHAR(255) NOT NULL,
    calificacion INT NOT NULL
);

CREATE TABLE IF NOT EXISTS referidos (
    id_referidos INT AUTO_INCREMENT PRIMARY KEY,
    nombre VARCHAR(150),
    celular VARCHAR(20),
    id_estatus INT NOT NULL,
    capturista INT NOT NULL,
    fecha_capturista DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP
);

-- The base fields come with the loaded records; capturista and fecha_capturista with the
-- assignment; id_estatus, adicional, comentario, msi and agendado with the capturista's work.
CREATE TABLE IF NOT EXISTS capturas (
    id_captura INT AUTO_INCREMENT PRIMARY KEY,
    folio VARCHAR(50),
    nombre VARCHAR(150),
    cuenta INT NOT NULL DEFAULT 0,
    producto_up VARCHAR(100),
    correo VARCHAR(150),
    celular VARCHAR(20),
    telefono_fijo VARCHAR(20),
    telefono_trabajo VARCHAR(20),
    fecha_captura VARCHAR(30),
    costo INT NOT NULL DEFAULT 0,
    flag_actividad VARCHAR(50),
    banco_emisor VARCHAR(100),
    condicion_tdc_adicional VARCHAR(100),
    seg_revolvencia VARCHAR(100),
    saldo INT NOT NULL DEFAULT 0,
    propension VARCHAR(50),
    antiguedad INT NOT NULL DEFAULT 0,
    limite_credito INT NOT NULL DEFAULT 0,
    incremento INT NOT NULL DEFAULT 0,
    tipo_base VARCHAR(50),
    fecha_sanitizacion VARCHAR(30),
    capturista INT NULL,
    fecha_capturista DATETIME NULL,
    id_estatus INT NOT NULL DEFAULT 1,
    adicional INT NOT NULL DEFAULT 0,
    comentario VARCHAR(500),
    msi VARCHAR(50),
    agendado INT NOT NULL DEFAULT 0
);

-- One confirmation token a capture: a new one replaces the last, and its message answer with it.
CREATE TABLE IF NOT EXISTS tokens (
    id_captura INT PRIMARY KEY,
    token VARCHAR(10) NOT NULL,
    token_admin INT NOT NULL DEFAULT 0,
    respuesta_mensaje VARCHAR(500),
    fecha_token DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP
);

INSERT IGNORE INTO estatus (id_estatus, nombre) VALUES
    (1, 'Pendiente'), (2, 'Venta'), (3, 'No interesado'), (4, 'Volver a llamar'), (5, 'No localizado');

INSERT IGNORE INTO vistas (id_vista, nombre_vista, id_aplicacion) VALUES
    (1, 'Usuarios', 1), (2, 'Roles', 1), (3, 'Sucursales', 1), (4, 'Puestos', 1),
    (5, 'Captura', 1), (6, 'Reportes', 1), (7, 'Mensajes', 1);

INSERT IGNORE INTO preguntas (id_preguntas, pregunta, calificacion) VALUES
    (1, '¿Saludó y se presentó con el cliente?', 10),
    (2, '¿Confirmó los datos del cliente?', 20),
    (3, '¿Explicó el producto y su costo?', 30),
    (4, '¿Cerró la llamada con el resumen de lo acordado?', 40);

-- Every capture with its capturista's name and branch, its status's name and its token.
CREATE OR REPLACE VIEW v_capturas AS
SELECT c.id_captura, c.folio, c.nombre, c.cuenta, c.producto_up, c.correo, c.celular, c.telefono_fijo,
       c.telefono_trabajo, c.fecha_captura, c.costo, c.flag_actividad, c.banco_emisor,
       c.condicion_tdc_adicional, c.seg_revolvencia, c.saldo, c.propension, c.antiguedad,
       c.limite_credito, c.incremento, c.adicional, c.comentario, c.msi, c.agendado, c.id_estatus,
       c.tipo_base, c.fecha_sanitizacion, c.fecha_capturista AS fecha,
       IFNULL(DATE_FORMAT(c.fecha_capturista, '%Y-%m-%d %H:%i:%s'), '') AS fecha_capturista,
       IFNULL(c.capturista, 0) AS id_capturista,
       IFNULL(CONCAT_WS(' ', u.nombre, u.apellido_paterno, u.apellido_materno), '') AS capturista,
       u.id_sucursales, e.nombre AS estatus,
       IFNULL(t.token, '') AS token, IFNULL(t.respuesta_mensaje, '') AS respuesta_mensaje
FROM capturas c
LEFT JOIN usuarios u ON u.id_usuario = c.capturista
LEFT JOIN estatus e ON e.id_estatus = c.id_estatus
LEFT JOIN tokens t ON t.id_captura = c.id_captura;

DELIMITER //

-- Log-in. One row: resultado 1 and the user's ids for a right log-in; 0 for an unknown user or a
-- wrong password; 2 for an inactive user; 3 for a blocked one, whatever the password; the ids are
-- 0 but on a right log-in. Each wrong password adds one failure, and the third failure in a row
-- blocks the user (answering 3 at once); a right log-in clears the count, and
-- sp_desbloquea_usuario lifts the block.
DROP PROCEDURE IF EXISTS sp_logeo //
CREATE PROCEDURE sp_logeo(IN p_usuario VARCHAR(50), IN p_clave VARCHAR(255), IN p_id_aplicacion INT)
BEGIN
    DECLARE v_id_usuario INT DEFAULT NULL;
    DECLARE v_clave VARCHAR(255);
    DECLARE v_activo, v_bloqueado INT;
    DECLARE v_resultado INT DEFAULT 0;
    DECLARE CONTINUE HANDLER FOR NOT FOUND SET v_id_usuario = NULL;

    SELECT id_usuario, clave, activo, bloqueado INTO v_id_usuario, v_clave, v_activo, v_bloqueado
      FROM usuarios WHERE usuario = p_usuario AND id_aplicacion = p_id_aplicacion;

    IF v_id_usuario IS NULL THEN
        SET v_resultado = 0;
    ELSEIF v_bloqueado = 1 THEN
        SET v_resultado = 3;
    ELSEIF v_activo <> 1 THEN
        SET v_resultado = 2;
    ELSEIF BINARY v_clave <> BINARY p_clave THEN
        -- SET runs left to right, so bloqueado sees the new count.
        UPDATE usuarios SET intentos = intentos + 1, bloqueado = IF(intentos >= 3, 1, 0)
         WHERE id_usuario = v_id_usuario;
        SELECT IF(bloqueado = 1, 3, 0) INTO v_resultado FROM usuarios WHERE id_usuario = v_id_usuario;
    ELSE
        UPDATE usuarios SET intentos = 0 WHERE id_usuario = v_id_usuario;
        SET v_resultado = 1;
    END IF;

    SELECT v_resultado AS resultado,
           ELT(v_resultado + 1, 'Usuario o clave incorrectos', 'Acceso correcto', 'Usuario inactivo',
               'Usuario bloqueado') AS mensaje,
           p_usuario AS usuario,
           IF(v_resultado = 1, u.id_rol, 0) AS id_rol,
           IF(v_resultado = 1, u.id_usuario, 0) AS id_usuario,
           IF(v_resultado = 1, u.id_sucursales, 0) AS id_sucursales
      FROM (SELECT 1) AS uno LEFT JOIN usuarios u ON u.id_usuario = v_id_usuario;
END //

-- p_id_usuario 0 lists every user of the application.
DROP PROCEDURE IF EXISTS sp_obtiene_usuarios //
CREATE PROCEDURE sp_obtiene_usuarios(IN p_id_usuario INT, IN p_id_aplicacion INT)
BEGIN
    SELECT id_usuario, usuario, nombre, apellido_paterno, apellido_materno, correo_electronico,
           id_puesto, id_rol, activo, id_sucursales
      FROM usuarios
     WHERE id_aplicacion = p_id_aplicacion AND (p_id_usuario = 0 OR id_usuario = p_id_usuario)
     ORDER BY id_usuario;
END //

DROP PROCEDURE IF EXISTS sp_inserta_usuario //
CREATE PROCEDURE sp_inserta_usuario(IN p_usuario VARCHAR(50), IN p_clave VARCHAR(255),
    IN p_nombre VARCHAR(100), IN p_apellido_paterno VARCHAR(100), IN p_apellido_materno VARCHAR(100),
    IN p_correo_electronico VARCHAR(150), IN p_id_puesto INT, IN p_id_rol INT, IN p_id_sucursales INT,
    IN p_id_aplicacion INT)
BEGIN
    INSERT INTO usuarios (usuario, clave, nombre, apellido_paterno, apellido_materno, correo_electronico,
                          id_puesto, id_rol, id_sucursales, id_aplicacion)
    VALUES (p_usuario, p_clave, p_nombre, p_apellido_paterno, p_apellido_materno, p_correo_electronico,
            p_id_puesto, p_id_rol, p_id_sucursales, p_id_aplicacion);
END //

DROP PROCEDURE IF EXISTS sp_actualiza_usuario //
CREATE PROCEDURE sp_actualiza_usuario(IN p_id_usuario INT, IN p_usuario VARCHAR(50), IN p_clave VARCHAR(255),
    IN p_nombre VARCHAR(100), IN p_apellido_paterno VARCHAR(100), IN p_apellido_materno VARCHAR(100),
    IN p_correo_electronico VARCHAR(150), IN p_id_puesto INT, IN p_id_rol INT, IN p_activo INT,
    IN p_id_sucursales INT, IN p_id_aplicacion INT)
BEGIN
    UPDATE usuarios
       SET usuario = p_usuario, clave = p_clave, nombre = p_nombre, apellido_paterno = p_apellido_paterno,
           apellido_materno = p_apellido_materno, correo_electronico = p_correo_electronico,
           id_puesto = p_id_puesto, id_rol = p_id_rol, activo = p_activo, id_sucursales = p_id_sucursales,
           id_aplicacion = p_id_aplicacion
     WHERE id_usuario = p_id_usuario;
END //

DROP PROCEDURE IF EXISTS sp_desbloquea_usuario //
CREATE PROCEDURE sp_desbloquea_usuario(IN p_id_usuario INT)
BEGIN
    UPDATE usuarios SET bloqueado = 0, intentos = 0 WHERE id_usuario = p_id_usuario;
END //

DROP PROCEDURE IF EXISTS sp_usuario_activo //
CREATE PROCEDURE sp_usuario_activo(IN p_id_usuario INT)
BEGIN
    SELECT activo FROM usuarios WHERE id_usuario = p_id_usuario;
END //

-- p_id_rol 0 lists every role of the application.
DROP PROCEDURE IF EXISTS sp_obtiene_roles //
CREATE PROCEDURE sp_obtiene_roles(IN p_id_rol INT, IN p_id_aplicacion INT)
BEGIN
    SELECT id_rol, rol, activo FROM roles
     WHERE id_aplicacion = p_id_aplicacion AND (p_id_rol = 0 OR id_rol = p_id_rol)
     ORDER BY id_rol;
END //

DROP PROCEDURE IF EXISTS sp_inserta_rol //
CREATE PROCEDURE sp_inserta_rol(IN p_rol VARCHAR(100), IN p_id_aplicacion INT)
BEGIN
    INSERT INTO roles (rol, id_aplicacion) VALUES (p_rol, p_id_aplicacion);
    SELECT LAST_INSERT_ID() AS id_rol;
END //

DROP PROCEDURE IF EXISTS sp_actualiza_roles //
CREATE PROCEDURE sp_actualiza_roles(IN p_id_rol INT, IN p_rol VARCHAR(100), IN p_activo INT)
BEGIN
    UPDATE roles SET rol = p_rol, activo = p_activo WHERE id_rol = p_id_rol;
END //

DROP PROCEDURE IF EXISTS sp_obtiene_vistas_por_rol //
CREATE PROCEDURE sp_obtiene_vistas_por_rol(IN p_id_rol INT)
BEGIN
    SELECT id_rol, id_vista FROM rol_vistas WHERE id_rol = p_id_rol ORDER BY id_vista;
END //

DROP PROCEDURE IF EXISTS sp_inserta_rol_vista //
CREATE PROCEDURE sp_inserta_rol_vista(IN p_id_rol INT, IN p_id_vista INT)
BEGIN
    INSERT IGNORE INTO rol_vistas (id_rol, id_vista) VALUES (p_id_rol, p_id_vista);
END //

DROP PROCEDURE IF EXISTS sp_elimina_rol_vista //
CREATE PROCEDURE sp_elimina_rol_vista(IN p_id_rol INT, IN p_id_vista INT)
BEGIN
    DELETE FROM rol_vistas WHERE id_rol = p_id_rol AND id_vista = p_id_vista;
END //

DROP PROCEDURE IF EXISTS sp_obtiene_vistas //
CREATE PROCEDURE sp_obtiene_vistas(IN p_id_aplicacion INT)
BEGIN
    SELECT id_vista, nombre_vista FROM vistas WHERE id_aplicacion = p_id_aplicacion ORDER BY id_vista;
END //

DROP PROCEDURE IF EXISTS sp_obtiene_sucursales //
CREATE PROCEDURE sp_obtiene_sucursales(IN p_id_aplicacion INT)
BEGIN
    SELECT id_sucursales, nombre_sucursal FROM sucursales
     WHERE id_aplicacion = p_id_aplicacion ORDER BY id_sucursales;
END //

DROP PROCEDURE IF EXISTS sp_inserta_sucursales //
CREATE PROCEDURE sp_inserta_sucursales(IN p_nombre_sucursal VARCHAR(100), IN p_id_aplicacion INT)
BEGIN
    INSERT INTO sucursales (nombre_sucursal, id_aplicacion) VALUES (p_nombre_sucursal, p_id_aplicacion);
END //

DROP PROCEDURE IF EXISTS sp_actualiza_sucursal //
CREATE PROCEDURE sp_actualiza_sucursal(IN p_id_sucursales INT, IN p_nombre_sucursal VARCHAR(100))
BEGIN
    UPDATE sucursales SET nombre_sucursal = p_nombre_sucursal WHERE id_sucursales = p_id_sucursales;
END //

-- p_id_puesto 0 lists every position of the application.
DROP PROCEDURE IF EXISTS sp_obtiene_puestos //
CREATE PROCEDURE sp_obtiene_puestos(IN p_id_puesto INT, IN p_id_aplicacion INT)
BEGIN
    SELECT id_puesto, puesto, activo FROM puestos
     WHERE id_aplicacion = p_id_aplicacion AND (p_id_puesto = 0 OR id_puesto = p_id_puesto)
     ORDER BY id_puesto;
END //

DROP PROCEDURE IF EXISTS sp_inserta_puestos //
CREATE PROCEDURE sp_inserta_puestos(IN p_puesto VARCHAR(100), IN p_id_aplicacion INT)
BEGIN
    INSERT INTO puestos (puesto, id_aplicacion) VALUES (p_puesto, p_id_aplicacion);
END //

DROP PROCEDURE IF EXISTS sp_actualiza_puestos //
CREATE PROCEDURE sp_actualiza_puestos(IN p_id_puesto INT, IN p_puesto VARCHAR(100), IN p_activo INT)
BEGIN
    UPDATE puestos SET puesto = p_puesto, activo = p_activo WHERE id_puesto = p_id_puesto;
END //

DROP PROCEDURE IF EXISTS sp_obtiene_estatus //
CREATE PROCEDURE sp_obtiene_estatus()
BEGIN
    SELECT id_estatus, nombre FROM estatus ORDER BY id_estatus;
END //

DROP PROCEDURE IF EXISTS sp_obtiene_preguntas //
CREATE PROCEDURE sp_obtiene_preguntas()
BEGIN
    SELECT id_preguntas, pregunta, calificacion FROM preguntas ORDER BY id_preguntas;
END //

DROP PROCEDURE IF EXISTS sp_inserta_referidos //
CREATE PROCEDURE sp_inserta_referidos(IN p_nombre VARCHAR(150), IN p_celular VARCHAR(20),
    IN p_id_estatus INT, IN p_capturista INT)
BEGIN
    INSERT INTO referidos (nombre, celular, id_estatus, capturista)
    VALUES (p_nombre, p_celular, p_id_estatus, p_capturista);
END //

-- The referrals whose date lies in the range (both days included) taken by capturistas of the
-- branch.
DROP PROCEDURE IF EXISTS sp_obtiene_referidos //
CREATE PROCEDURE sp_obtiene_referidos(IN p_fecha_inicio DATE, IN p_fecha_fin DATE, IN p_id_sucursales INT)
BEGIN
    SELECT r.id_referidos, r.nombre, r.celular, e.nombre AS estatus,
           DATE_FORMAT(r.fecha_capturista, '%Y-%m-%d %H:%i:%s') AS fecha_capturista
      FROM referidos r
      JOIN usuarios u ON u.id_usuario = r.capturista
      LEFT JOIN estatus e ON e.id_estatus = r.id_estatus
     WHERE DATE(r.fecha_capturista) BETWEEN p_fecha_inicio AND p_fecha_fin
       AND u.id_sucursales = p_id_sucursales
     ORDER BY r.id_referidos;
END //

DROP PROCEDURE IF EXISTS sp_inserta_captura //
CREATE PROCEDURE sp_inserta_captura(IN p_folio VARCHAR(50), IN p_nombre VARCHAR(150), IN p_cuenta INT,
    IN p_producto_up VARCHAR(100), IN p_correo VARCHAR(150), IN p_celular VARCHAR(20),
    IN p_telefono_fijo VARCHAR(20), IN p_telefono_trabajo VARCHAR(20), IN p_fecha_captura VARCHAR(30),
    IN p_costo INT, IN p_flag_actividad VARCHAR(50), IN p_banco_emisor VARCHAR(100),
    IN p_condicion_tdc_adicional VARCHAR(100), IN p_seg_revolvencia VARCHAR(100), IN p_saldo INT,
    IN p_propension VARCHAR(50), IN p_antiguedad INT, IN p_limite_credito INT, IN p_incremento INT,
    IN p_tipo_base VARCHAR(50), IN p_fecha_sanitizacion VARCHAR(30))
BEGIN
    INSERT INTO capturas (folio, nombre, cuenta, producto_up, correo, celular, telefono_fijo,
                          telefono_trabajo, fecha_captura, costo, flag_actividad, banco_emisor,
                          condicion_tdc_adicional, seg_revolvencia, saldo, propension, antiguedad,
                          limite_credito, incremento, tipo_base, fecha_sanitizacion)
    VALUES (p_folio, p_nombre, p_cuenta, p_producto_up, p_correo, p_celular, p_telefono_fijo,
            p_telefono_trabajo, p_fecha_captura, p_costo, p_flag_actividad, p_banco_emisor,
            p_condicion_tdc_adicional, p_seg_revolvencia, p_saldo, p_propension, p_antiguedad,
            p_limite_credito, p_incremento, p_tipo_base, p_fecha_sanitizacion);
END //

-- Search over all captures. p_indicador: text found in the folio, the name or the mobile number
-- (empty: any); p_tipo: the status id (0: any); p_capturista: the assigned capturista's id (0: any,
-- unassigned captures included).
DROP PROCEDURE IF EXISTS sp_obtiene_capturas //
CREATE PROCEDURE sp_obtiene_capturas(IN p_indicador VARCHAR(150), IN p_tipo INT, IN p_capturista INT)
BEGIN
    SELECT * FROM v_capturas
     WHERE (IFNULL(p_indicador, '') = '' OR folio LIKE CONCAT('%', p_indicador, '%')
            OR nombre LIKE CONCAT('%', p_indicador, '%') OR celular LIKE CONCAT('%', p_indicador, '%'))
       AND (p_tipo = 0 OR id_estatus = p_tipo)
       AND (p_capturista = 0 OR id_capturista = p_capturista)
     ORDER BY id_captura;
END //

-- A capturista's captures: those assigned to p_capturista, filtered by p_indicador and p_tipo as
-- in sp_obtiene_capturas.
DROP PROCEDURE IF EXISTS sp_obtiene_capturas_capturistas //
CREATE PROCEDURE sp_obtiene_capturas_capturistas(IN p_indicador VARCHAR(150), IN p_tipo INT, IN p_capturista INT)
BEGIN
    SELECT * FROM v_capturas
     WHERE id_capturista = p_capturista
       AND (IFNULL(p_indicador, '') = '' OR folio LIKE CONCAT('%', p_indicador, '%')
            OR nombre LIKE CONCAT('%', p_indicador, '%') OR celular LIKE CONCAT('%', p_indicador, '%'))
       AND (p_tipo = 0 OR id_estatus = p_tipo)
     ORDER BY id_captura;
END //

-- Assigns the capture to the capturista and stamps the assignment's date, the one the reports
-- go by.
DROP PROCEDURE IF EXISTS sp_actualiza_rol_captura //
CREATE PROCEDURE sp_actualiza_rol_captura(IN p_id_captura INT, IN p_capturista INT)
BEGIN
    UPDATE capturas SET capturista = p_capturista, fecha_capturista = NOW() WHERE id_captura = p_id_captura;
END //

DROP PROCEDURE IF EXISTS sp_actualiza_captura //
CREATE PROCEDURE sp_actualiza_captura(IN p_id_captura INT, IN p_id_estatus INT, IN p_adicional INT,
    IN p_comentario VARCHAR(500), IN p_msi VARCHAR(50), IN p_agendado INT)
BEGIN
    UPDATE capturas
       SET id_estatus = p_id_estatus, adicional = p_adicional, comentario = p_comentario, msi = p_msi,
           agendado = p_agendado
     WHERE id_captura = p_id_captura;
END //

-- The reports below take the captures whose fecha_capturista lies in the range (both days
-- included) and whose capturista belongs to the branch, or is the one capturista asked for.

-- Every capture of the range.
DROP PROCEDURE IF EXISTS sp_reporte_captura_general //
CREATE PROCEDURE sp_reporte_captura_general(IN p_fecha_inicio DATE, IN p_fecha_fin DATE, IN p_id_sucursales INT)
BEGIN
    SELECT * FROM v_capturas
     WHERE DATE(fecha) BETWEEN p_fecha_inicio AND p_fecha_fin AND id_sucursales = p_id_sucursales
     ORDER BY fecha, id_captura;
END //

-- The day-by-day record of the work: the captures of the range that were worked (whose status is
-- no longer 1, Pendiente), in the order they were taken.
DROP PROCEDURE IF EXISTS sp_reporte_diario //
CREATE PROCEDURE sp_reporte_diario(IN p_fecha_inicio DATE, IN p_fecha_fin DATE, IN p_id_sucursales INT)
BEGIN
    SELECT * FROM v_capturas
     WHERE DATE(fecha) BETWEEN p_fecha_inicio AND p_fecha_fin AND id_sucursales = p_id_sucursales
       AND id_estatus <> 1
     ORDER BY fecha, id_captura;
END //

-- One capturista's captures of the range.
DROP PROCEDURE IF EXISTS sp_reporte_captura //
CREATE PROCEDURE sp_reporte_captura(IN p_fecha_inicio DATE, IN p_fecha_fin DATE, IN p_capturista INT)
BEGIN
    SELECT * FROM v_capturas
     WHERE DATE(fecha) BETWEEN p_fecha_inicio AND p_fecha_fin AND id_capturista = p_capturista
     ORDER BY fecha, id_captura;
END //

-- The date and status of each capture of the range, for the sales charts.
DROP PROCEDURE IF EXISTS sp_reporte_ventas //
CREATE PROCEDURE sp_reporte_ventas(IN p_fecha_inicio DATE, IN p_fecha_fin DATE, IN p_id_sucursales INT)
BEGIN
    SELECT fecha_capturista, id_estatus FROM v_capturas
     WHERE DATE(fecha) BETWEEN p_fecha_inicio AND p_fecha_fin AND id_sucursales = p_id_sucursales
     ORDER BY fecha, id_captura;
END //

-- The share, in percent, of the range's captures whose status is p_tipo (2, Venta, for sales);
-- NULL, read as 0, when the range has none.
DROP PROCEDURE IF EXISTS sp_obtiene_ventas //
CREATE PROCEDURE sp_obtiene_ventas(IN p_fecha_inicio DATE, IN p_fecha_fin DATE, IN p_id_sucursales INT, IN p_tipo INT)
BEGIN
    SELECT ROUND(100 * SUM(id_estatus = p_tipo) / COUNT(*), 2) AS promedio FROM v_capturas
     WHERE DATE(fecha) BETWEEN p_fecha_inicio AND p_fecha_fin AND id_sucursales = p_id_sucursales;
END //

-- The average income of a sale: the mean costo of the range's captures with status 2, Venta;
-- NULL, read as 0, when there is none.
DROP PROCEDURE IF EXISTS sp_obtiene_ingreso //
CREATE PROCEDURE sp_obtiene_ingreso(IN p_fecha_inicio DATE, IN p_fecha_fin DATE, IN p_id_sucursales INT)
BEGIN
    SELECT ROUND(AVG(costo), 2) AS promedio FROM v_capturas
     WHERE DATE(fecha) BETWEEN p_fecha_inicio AND p_fecha_fin AND id_sucursales = p_id_sucursales
       AND id_estatus = 2;
END //

-- A new six-digit confirmation token for the capture, replacing any earlier one and its answer.
DROP PROCEDURE IF EXISTS sp_inserta_token //
CREATE PROCEDURE sp_inserta_token(IN p_id_captura INT, IN p_token_admin INT)
BEGIN
    DECLARE v_token VARCHAR(10) DEFAULT LPAD(FLOOR(RAND() * 1000000), 6, '0');
    REPLACE INTO tokens (id_captura, token, token_admin) VALUES (p_id_captura, v_token, p_token_admin);
    SELECT v_token AS token;
END //

-- valido 1 when p_token is the capture's current token, else 0.
DROP PROCEDURE IF EXISTS sp_valida_token //
CREATE PROCEDURE sp_valida_token(IN p_id_captura INT, IN p_token VARCHAR(10))
BEGIN
    SELECT COUNT(*) AS valido FROM tokens WHERE id_captura = p_id_captura AND token = p_token;
END //

-- Records the answer to the capture's message; actualizados 0 when p_token is not its token.
DROP PROCEDURE IF EXISTS sp_actualiza_respuesta_mensaje //
CREATE PROCEDURE sp_actualiza_respuesta_mensaje(IN p_id_captura INT, IN p_token VARCHAR(10),
    IN p_respuesta_mensaje VARCHAR(500))
BEGIN
    UPDATE tokens SET respuesta_mensaje = p_respuesta_mensaje
     WHERE id_captura = p_id_captura AND token = p_token;
    SELECT ROW_COUNT() AS actualizados;
END //

DELIMITER ;
